/*
 * Encodes a KeyValuePair as the key's encoding followed directly by the value's, each through the
 * marshal registered for its type.
 */
using System.Collections.Generic;

namespace RENVOTIX
{
    public class CPropertyKeyValuePairOctMarshal<TKey, TValue> : IPropertyOctMarshal<KeyValuePair<TKey, TValue>>
    {
        public EOctDataType DataType => EOctDataType.KV;

        public void Marshal(COctStream os, byte btPropertyType, KeyValuePair<TKey, TValue> data)
        {
            CPropertySerializerOctMarshalManager.GetMarshal<TKey>().Marshal(os, btPropertyType, data.Key);
            CPropertySerializerOctMarshalManager.GetMarshal<TValue>().Marshal(os, btPropertyType, data.Value);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref KeyValuePair<TKey, TValue> data)
        {
            TKey oKey = default(TKey);
            TValue oValue = default(TValue);
            // Read in the same key-then-value order. KeyValuePair is immutable, so a new pair is
            // built from the locals and assigned to data.
            CPropertySerializerOctMarshalManager.GetMarshal<TKey>().Unmarshal(os, btPropertyType, ref oKey);
            CPropertySerializerOctMarshalManager.GetMarshal<TValue>().Unmarshal(os, btPropertyType, ref oValue);
            data = new KeyValuePair<TKey, TValue>(oKey, oValue);
        }
    }
}
