using System;

namespace RENVOTIX
{
    /// <summary>
    /// Reads the field records of a data module, [tag][property id][value] for each field of the
    /// map, into an existing object.
    /// </summary>
    internal class CStructPropertyModuleDeserializer<T> where T : CPropertyObjectModule
    {
        private readonly T m_oData;

        public CStructPropertyModuleDeserializer(T oData)
        {
            m_oData = oData;
        }

        /// <summary>
        /// A null map stands for T's own, the one its data serializer writes by. A property id that
        /// the map lacks is logged and ends the read.
        /// </summary>
        public void Unmarshal(COctStream os, IPropertyDataField<T>[] arrPropertyMap)
        {
            arrPropertyMap = arrPropertyMap ?? CPropertyDataModuleSerializer<T>.PropertyMap;
            for (int n = 0; n < arrPropertyMap.Length; ++n)
            {
                byte btSerializerTag = os.u08();
                ushort wPropertyID = os.u16();
                IPropertyDataField<T> oField = Array.Find(arrPropertyMap, o => o.PropertyID == wPropertyID);
                if (oField == null)
                {
                    DLog.ErrorFormat("{0} has no property {1}", typeof(T).FullName, wPropertyID);
                    return;
                }
                oField.Unmarshal(m_oData, os, btSerializerTag);
            }
        }
    }
}
