/*
 * Holds one two-key dictionary entry as key, sub key and value; the constructor sets all three and
 * they stay read-only afterwards.
 */
namespace RENVOTIX
{
    /// <summary>
    /// One entry of a two-key dictionary.
    /// </summary>
    public struct SDoubleKeyValue<TKey, TSubKey, TValue>
    {
        public TKey Key { get; }
        public TSubKey SubKey { get; }
        public TValue Value { get; }

        public SDoubleKeyValue(TKey key, TSubKey subKey, TValue value)
        {
            Key = key;
            SubKey = subKey;
            Value = value;
        }
    }
}
