using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Marshals one key/value pair as the KV data type. The key and value types are given
    /// separately.
    /// </summary>
    public class CPropertyKeyValuePairOctMarshal<TKey, TValue> : IPropertyOctMarshal<KeyValuePair<TKey, TValue>>
    {
        public EOctDataType DataType => EOctDataType.KV;

        public void Marshal(COctStream os, byte btPropertyType, KeyValuePair<TKey, TValue> data)
        {
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref KeyValuePair<TKey, TValue> data)
        {
        }
    }
}
