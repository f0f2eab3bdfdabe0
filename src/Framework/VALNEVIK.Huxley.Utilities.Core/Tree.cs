/*
 * A tree of items in which every node is also a scope of values, read from the node up through its
 * ancestors. AddChild, RemoveChild and ReplaceChild keep parent and child links in step by
 * detaching a node from its old parent first. Apply walks the nodes depth-first, parent before
 * children, and lets the visitor edit child lists as it goes. Map builds a tree of another item
 * type and merges each source node's values into the subtrees that node maps to. Enum keys are
 * stored by name, and a stored Lazy value is evaluated when it is read as its inner type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.Huxley.Utilities.Core
{
    /// <summary>
    /// A node of a tree of operations, with its children and parent. Each node is a scope: a value set on a node is
    /// visible in its subtree, and a get looks at the node, then at its ancestors.
    /// </summary>
    public class Tree<T> : IScopedDictionary
    {
        /// <summary>
        /// After Map, the result's root holds this same dictionary object, so a value set on either
        /// root shows in both.
        /// </summary>
        private readonly Dictionary<object, object> scope;
        private readonly List<Tree<T>> children = new List<Tree<T>>();

        public Tree(T item) : this(item, new Dictionary<object, object>())
        {
        }

        private Tree(T item, Dictionary<object, object> scope)
        {
            this.Item = item;
            this.scope = scope;
        }

        public T Item { get; set; }

        public Tree<T> Parent { get; private set; }

        public IList<Tree<T>> Children
        {
            // A read-only view: editing through it throws NotSupportedException, so Parent links
            // cannot drift out of step.
            get { return this.children.AsReadOnly(); }
        }

        public Tree<T> Root
        {
            get { return this.Parent == null ? this : this.Parent.Root; }
        }

        public Tree<T> AddChild(T item)
        {
            return this.AddChild(new Tree<T>(item));
        }

        public Tree<T> AddChild(Tree<T> child)
        {
            // Re-adding a child of this node moves it to the end of the list.
            child.Parent?.RemoveChild(child);
            child.Parent = this;
            this.children.Add(child);
            return child;
        }

        public void RemoveChild(Tree<T> child)
        {
            if (this.children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void ReplaceChild(Tree<T> child, Tree<T> replacement)
        {
            // The child must be in this list; otherwise IndexOf gives -1 and the indexer throws,
            // after the replacement has already left its old parent.
            var index = this.children.IndexOf(child);
            replacement.Parent?.RemoveChild(replacement);
            this.children[index] = replacement;
            replacement.Parent = this;
            child.Parent = null;
        }

        /// <summary>All the nodes of this subtree, depth-first, this node first.</summary>
        public IEnumerable<Tree<T>> Nodes()
        {
            yield return this;
            foreach (var node in this.children.ToList().SelectMany(c => c.Nodes()))
            {
                yield return node;
            }
        }

        /// <summary>Visits every node depth-first; the visitor may add, replace or remove the children of the node it visits.</summary>
        public Tree<T> Apply(ApplyVisitor<T> visitor)
        {
            visitor.Visit(this);
            // The copy lets the visitor edit this list. The Parent check skips children that an
            // earlier visit removed or moved, and children added after this point are not visited.
            foreach (var child in this.children.ToList())
            {
                if (child.Parent == this)
                {
                    child.Apply(visitor);
                }
            }

            return this;
        }

        public Tree<TOut> Map<TVisitor, TOut>(TVisitor visitor) where TVisitor : MapVisitor<T, TOut>
        {
            return this.Map<TOut>(visitor);
        }

        /// <summary>
        /// Builds a new tree that keeps this tree's scope. Each node maps to zero or more subtrees; the mapped children
        /// of a node go under the first subtree it maps to, or under its nearest mapped ancestor.
        /// </summary>
        public Tree<TOut> Map<TOut>(MapVisitor<T, TOut> visitor)
        {
            var mapped = visitor.Map(this).ToList();
            var root = mapped.FirstOrDefault() ?? new Tree<TOut>(default(TOut));
            var result = new Tree<TOut>(root.Item, this.scope);
            // Copied first, because AddChild takes each child out of root's list.
            foreach (var child in root.children.ToList())
            {
                result.AddChild(child);
            }

            this.MapChildren(visitor, result);
            return result;
        }

        private void MapChildren<TOut>(MapVisitor<T, TOut> visitor, Tree<TOut> target)
        {
            foreach (var child in this.children.ToList())
            {
                var mapped = visitor.Map(child).ToList();
                foreach (var subtree in mapped)
                {
                    target.AddChild(subtree.WithScope(child.scope));
                }

                // A child that maps to nothing passes its own children to target: if B maps to
                // none, B's children go under target as if they were B's siblings.
                child.MapChildren(visitor, mapped.Count > 0 ? mapped[0] : target);
            }
        }

        private Tree<T> WithScope(Dictionary<object, object> otherScope)
        {
            foreach (var pair in otherScope)
            {
                this.scope[pair.Key] = pair.Value;
            }

            return this;
        }

        #region IScopedDictionary

        public void SetScopedValue<TKey, TValue>(TKey key, TValue value)
        {
            this.scope[NormalizeKey(key)] = value;
        }

        public TValue GetScopedValue<TKey, TValue>(TKey key)
        {
            return this.GetScopedValue(key, true, default(TValue));
        }

        public TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfMissing)
        {
            return this.GetScopedValue(key, throwIfMissing, default(TValue));
        }

        public TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfMissing, TValue defaultValue)
        {
            var normalizedKey = NormalizeKey(key);
            // The nearest node wins even when its value is null, so a null value hides the
            // ancestors' value for that key.
            for (var node = this; node != null; node = node.Parent)
            {
                if (node.scope.TryGetValue(normalizedKey, out var value))
                {
                    return Unwrap<TValue>(value);
                }
            }

            if (throwIfMissing)
            {
                throw new KeyNotFoundException("No scoped value for key " + normalizedKey);
            }

            return defaultValue;
        }

        private static object NormalizeKey(object key)
        {
            // This makes ScopedValues.ExecutionContext and "ExecutionContext" one key; same-named
            // members of two different enums also share a key.
            return key is Enum ? key.ToString() : key;
        }

        private static TValue Unwrap<TValue>(object value)
        {
            // A Lazy<X> read as object comes back unevaluated, which IsDefined relies on; read as
            // X, its Value is evaluated. Any other type mismatch fails the cast.
            if (value is TValue typed)
            {
                return typed;
            }

            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                return (TValue)value.GetType().GetProperty("Value").GetValue(value);
            }

            return (TValue)value;
        }

        #endregion

        public TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfNull, TValue defaultsToSet, Func<TValue> constructor)
        {
            var value = this.GetScopedValue(key, false, default(TValue));
            // Never true for a non-nullable value type: a missing int key gives 0, and the
            // constructor is not called.
            if (value == null)
            {
                value = constructor != null ? constructor() : defaultsToSet;
                if (value != null)
                {
                    // The value is set on this node, not on the node searched, and only when
                    // non-null, so a null result is looked up again on the next call.
                    this.SetScopedValue(key, value);
                }
            }

            if (value == null && throwIfNull)
            {
                throw new KeyNotFoundException("No scoped value for key " + NormalizeKey(key));
            }

            return value;
        }
    }
}
