/*
 * Declares the change callback for a two-key dictionary and its event kinds, each a separate bit
 * value.
 */
namespace RENVOTIX
{
    public delegate void DOnDKDictionaryItemChanged<TKey, TSubKey, TValue>(TKey key, TSubKey subKey, EPropertyDKDictionaryEvent events, TValue prev, byte btTag);
    public enum EPropertyDKDictionaryEvent
    {
        Remove = 1,
        Add = 2,
        Modify = 4,
        Clear = 8
    }
}
