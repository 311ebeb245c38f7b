namespace RENVOTIX
{
    /// <summary>
    /// What a module change was, as it is handed to CPropertyModule.OnChange.
    /// </summary>
    public enum EPropertyEvent
    {
        EP_ValueChanged,

        EP_DictionaryTableItemValueAdded,
        EP_DictionaryTableItemValueChanged,
        EP_DictionaryTableItemValueRemoved,
        EP_DictionaryTableValueCleared,

        EP_DoubleDictionaryTableItemValueAdded,
        EP_DoubleDictionaryTableItemValueChanged,
        EP_DoubleDictionaryTableItemValueRemoved,
    }
}
