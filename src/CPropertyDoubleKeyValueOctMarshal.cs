/*
 * Encodes a key, sub key and value triple as three back-to-back encodings, one from the marshal
 * for each type. There is no separator or length, so the order of the three parts is the whole
 * format.
 */
namespace RENVOTIX
{
    public class CPropertyDoubleKeyValueOctMarshal<TKey, TSubKey, TValue> : IPropertyOctMarshal<SDoubleKeyValue<TKey, TSubKey, TValue>>
    {
        public EOctDataType DataType => EOctDataType.DKV;

        public void Marshal(COctStream os, byte btPropertyType, SDoubleKeyValue<TKey, TSubKey, TValue> data)
        {
            CPropertySerializerOctMarshalManager.GetMarshal<TKey>().Marshal(os, btPropertyType, data.Key);
            CPropertySerializerOctMarshalManager.GetMarshal<TSubKey>().Marshal(os, btPropertyType, data.SubKey);
            CPropertySerializerOctMarshalManager.GetMarshal<TValue>().Marshal(os, btPropertyType, data.Value);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref SDoubleKeyValue<TKey, TSubKey, TValue> data)
        {
            TKey oKey = default(TKey);
            TSubKey oSubKey = default(TSubKey);
            TValue oValue = default(TValue);
            // Parts are read in the write order: key, sub key, value. Swapping any two would
            // misread the stream. The struct is then rebuilt from the three locals rather than
            // changed in place.
            CPropertySerializerOctMarshalManager.GetMarshal<TKey>().Unmarshal(os, btPropertyType, ref oKey);
            CPropertySerializerOctMarshalManager.GetMarshal<TSubKey>().Unmarshal(os, btPropertyType, ref oSubKey);
            CPropertySerializerOctMarshalManager.GetMarshal<TValue>().Unmarshal(os, btPropertyType, ref oValue);
            data = new SDoubleKeyValue<TKey, TSubKey, TValue>(oKey, oSubKey, oValue);
        }
    }
}
