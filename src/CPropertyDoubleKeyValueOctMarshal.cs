namespace RENVOTIX
{
    /// <summary>
    /// Marshals a double-keyed entry, with a key, a subkey and a value, as the DKV data type.
    /// </summary>
    public class CPropertyDoubleKeyValueOctMarshal<TKey, TSubKey, TValue> : IPropertyOctMarshal<SDoubleKeyValue<TKey, TSubKey, TValue>>
    {
        public EOctDataType DataType => EOctDataType.DKV;

        public void Marshal(COctStream os, byte btPropertyType, SDoubleKeyValue<TKey, TSubKey, TValue> data)
        {
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref SDoubleKeyValue<TKey, TSubKey, TValue> data)
        {
        }
    }
}
