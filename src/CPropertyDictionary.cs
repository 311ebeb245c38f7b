/*
 * Declares the change callback for a one-key dictionary and its event kinds, each a separate bit.
 */
namespace RENVOTIX
{
    public delegate void DOnDictionaryItemChanged<TKey, TValue>(TKey key, EPropertyDictionaryEvent events, TValue prev, byte btTag);
    public enum EPropertyDictionaryEvent
    {
        Remove = 1,
        Add = 2,
        Modify = 4,
        Clear = 8
    }
}
