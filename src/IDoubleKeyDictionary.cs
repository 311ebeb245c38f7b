using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// A dictionary that holds each value under a key and a sub key.
    /// </summary>
    public interface IDoubleKeyDictionary<TKey, TSubKey, TValue>
    {
        int Count { get; }

        void Add(TKey key, TSubKey subKey, TValue value);
        void Set(TKey key, TSubKey subKey, TValue value);
        bool ContainsKey(TKey key, TSubKey subKey);
        bool ContainsKey(TKey key);
        bool Remove(TKey key, TSubKey subKey);
        bool Remove(TKey key);
        IDictionary<TSubKey, TValue> GetOrCreate(TKey key);
        bool TryGetValue(TKey key, TSubKey subKey, out TValue value);
        bool TryGet(TKey key, out IDictionary<TSubKey, TValue> value);
    }
}
