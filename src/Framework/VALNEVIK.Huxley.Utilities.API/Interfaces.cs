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
    }
}
