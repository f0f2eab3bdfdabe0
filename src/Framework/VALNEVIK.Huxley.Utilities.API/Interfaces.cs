namespace VALNEVIK.Huxley.Utilities.API
{
    public interface IVisitor<T>
    {
    }

    /// <summary>
    /// Values set on a scope are visible to the scopes below it. Keys compare by value, an enum key and a string of
    /// the same name being one key. A stored Lazy&lt;X&gt; is unwrapped when an X is asked for.
    /// </summary>
    public interface IScopedDictionary
    {
        void SetScopedValue<TKey, TValue>(TKey key, TValue value);

        /// <summary>Gets a value; throws KeyNotFoundException when no scope holds the key.</summary>
        TValue GetScopedValue<TKey, TValue>(TKey key);

        TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfMissing);

        TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfMissing, TValue defaultValue);

        /// <summary>
        /// Gets a value; when no scope holds one, or it is null, the constructor's value (else defaultsToSet) is set on
        /// this scope and returned. Throws KeyNotFoundException when the value is still null and throwIfNull is set.
        /// </summary>
        TValue GetScopedValue<TKey, TValue>(TKey key, bool throwIfNull, TValue defaultsToSet, System.Func<TValue> constructor);
    }
}
