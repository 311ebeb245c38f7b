/*
 * Encodes a collection as an i32 item count followed by each item, in enumeration order, through
 * the marshal registered for T.
 */
using System.Collections.Generic;

namespace RENVOTIX
{
    public class CPropertyCollectionOctMarshal<TCol, T> : IPropertyOctMarshal<TCol> 
        where TCol : ICollection<T>, new()
    { 
        public EOctDataType DataType => EOctDataType.ENUM;

        public void Marshal(COctStream os, byte btPropertyType, TCol data)
        {
            IPropertyOctMarshal<T> oMarshal = CPropertySerializerOctMarshalManager.GetMarshal<T>();
            os.i32(data.Count);
            foreach (T oItem in data)
                oMarshal.Marshal(os, btPropertyType, oItem);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref TCol data)
        {
            IPropertyOctMarshal<T> oMarshal = CPropertySerializerOctMarshalManager.GetMarshal<T>();
            int nCount = os.i32();
            // Any incoming instance is replaced. A count of 0 or below leaves a new, empty
            // collection, because the loop body never runs.
            data = new TCol();
            for (int n = 0; n < nCount; ++n)
            {
                T oItem = default(T);
                oMarshal.Unmarshal(os, btPropertyType, ref oItem);
                data.Add(oItem);
            }
        }
    }
}
