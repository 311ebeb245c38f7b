/*
 * Binds one member of an object to the serializer through a getter and a setter. Unlike the
 * read-only class field binding, it writes decoded values back.
 */
using System;

namespace RENVOTIX
{
    internal class CStructField<T_CLASS, T_TYPE> : IPropertyObjectField<T_CLASS>
    {
        private readonly Func<T_CLASS, T_TYPE> m_cbGetter;
        private readonly Action<T_CLASS, T_TYPE> m_cbSetter;

        public CStructField(Func<T_CLASS, T_TYPE> cbGetter, Action<T_CLASS, T_TYPE> cbSetter)
        {
            m_cbGetter = cbGetter;
            m_cbSetter = cbSetter;
        }

        public void MarshalTo(COctStream os, byte btPropertyType, T_CLASS oObject)
        {
            IPropertyOctMarshal<T_TYPE> marshal = CPropertySerializerOctMarshalManager.GetMarshal<T_TYPE>();
            T_TYPE fieldValue = m_cbGetter(oObject);
            marshal.Marshal(os, btPropertyType, fieldValue);
        }

        public void UnmarshalFrom(COctStream os, byte btPropertyType, T_CLASS oObject)
        {
            IPropertyOctMarshal<T_TYPE> marshal = CPropertySerializerOctMarshalManager.GetMarshal<T_TYPE>();
            // Decodes into a fresh default value, not the member's current value, and then stores
            // it with the setter. A marshal that creates an object on null therefore builds a new
            // one.
            T_TYPE oValue = default(T_TYPE);
            marshal.Unmarshal(os, btPropertyType, ref oValue);
            m_cbSetter(oObject, oValue);
        }
    }
}
