using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNEVIK.ARLive.Dynamic
{
    /// <summary>
    /// Creates instances of interfaces at run time: a property bag in which collection properties start as empty collections
    /// and value-object properties start as new instances. For a class, its parameterless constructor is called.
    /// </summary>
    public static class ARLiveDynamicType<T>
    {
        public static T NewInstance()
        {
            return (T)DynamicInstance.Create(typeof(T));
        }
    }

    /// <summary>
    /// The proxy behind ARLiveDynamicType. Each instance keeps its own property values in a
    /// dictionary, keyed by property name.
    /// </summary>
    public class DynamicInstance : DispatchProxy
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private Type interfaceType;

        /// <summary>
        /// A type that is not an interface gets no proxy. It is built through its public
        /// parameterless constructor, and Activator throws if it has none.
        /// </summary>
        public static object Create(Type type)
        {
            if (!type.IsInterface)
            {
                return Activator.CreateInstance(type);
            }

            // DispatchProxy.Create<T, TProxy>() has only a generic form, so it is found by its two
            // type parameters and empty argument list and bound to the interface at run time.
            var proxy = (DynamicInstance)typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)
                .MakeGenericMethod(type, typeof(DynamicInstance)).Invoke(null, null);
            // Set after creation because the proxy's constructor takes no arguments; until this
            // line InterfaceType is null.
            proxy.interfaceType = type;
            return proxy;
        }

        /// <summary>The interface the instance implements.</summary>
        public Type InterfaceType
        {
            get { return this.interfaceType; }
        }

        /// <summary>Sets a property, also one that the interface only lets be read.</summary>
        public void SetValue(string name, object value)
        {
            this.values[name] = value;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name.StartsWith("set_"))
            {
                this.values[targetMethod.Name.Substring(4)] = args[0];
                return null;
            }

            // The argument count check keeps indexer getters, which take an index, out of the
            // property path; they fall through to the exception. The first read of an unset
            // property stores its initial value, so later reads return that same collection or
            // object.
            if (targetMethod.Name.StartsWith("get_") && args.Length == 0)
            {
                var name = targetMethod.Name.Substring(4);
                if (!this.values.TryGetValue(name, out var value))
                {
                    value = InitialValue(targetMethod.ReturnType);
                    this.values[name] = value;
                }

                return value;
            }

            if (targetMethod.Name == nameof(this.ToString))
            {
                return this.interfaceType.Name;
            }

            // Any other method, and event add or remove, throws.
            throw new NotSupportedException(this.interfaceType.Name + "." + targetMethod.Name + " has no implementation");
        }

        private static object InitialValue(Type type)
        {
            // Value types start at their default, e.g. 0 or false, and null for a Nullable<T>.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            if (type == typeof(string) || type == typeof(object) || type.IsArray)
            {
                return null;
            }

            // Dictionaries are tested before the enumerable case below. They would pass it too,
            // and there they would get a List of the key type, which does not implement the
            // interface.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IDictionary<,>) || type.GetGenericTypeDefinition() == typeof(IReadOnlyDictionary<,>)))
            {
                return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(type.GetGenericArguments()));
            }

            if (type.IsGenericType && type.GetInterfaces().Concat(new[] { type }).Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                // A concrete collection class starts as itself, a set as a HashSet, any other collection as a List.
                var isSet = type.GetGenericTypeDefinition() == typeof(ISet<>) || type.GetGenericTypeDefinition() == typeof(IReadOnlySet<>);
                // Example: IList<int> becomes List<int>, ISet<string> becomes HashSet<string>. A
                // concrete class type needs a public parameterless constructor.
                return Activator.CreateInstance(type.IsInterface ? (isSet ? typeof(HashSet<>) : typeof(List<>)).MakeGenericType(type.GetGenericArguments()[0]) : type);
            }

            // Value objects (classes with a parameterless constructor) start as new instances; references to other
            // aggregates (interfaces) start empty.
            if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }

            // Interfaces, abstract classes and classes without a parameterless constructor start
            // null.
            return null;
        }
    }
}
