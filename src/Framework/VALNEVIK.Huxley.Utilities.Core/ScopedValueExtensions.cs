using System;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.Huxley.Utilities.Core
{
    public static class ScopedValueExtensions
    {
        /// <summary>Gets a value, or the default value when no scope holds the key.</summary>
        public static TValue GetScopedValue<TKey, TValue>(this IScopedDictionary scope, TKey key, TValue defaultValue)
        {
            return scope.GetScopedValue(key, false, defaultValue);
        }

        public static void SetScopedValue<TKey, TValue>(this IScopedDictionary scope, TKey key, Lazy<TValue> value)
        {
            scope.SetScopedValue<TKey, Lazy<TValue>>(key, value);
        }

        /// <summary>Whether a scope holds a value for the key (a lazy value is not evaluated).</summary>
        public static bool IsDefined<TKey>(this IScopedDictionary scope, TKey key)
        {
            return scope.GetScopedValue<TKey, object>(key, false) != null;
        }

        public static TResult Apply<T, TVisitor, TResult>(this Tree<T> tree, TVisitor visitor, Func<TVisitor, TResult> selector)
            where TVisitor : ApplyVisitor<T>
        {
            tree.Apply(visitor);
            return selector(visitor);
        }
    }
}
