/*
 * Encodes an object as its field bindings written one after another, in array order, with no count
 * or tags. Reader and writer must therefore hold the same field list in the same order.
 */
namespace RENVOTIX
{
    internal class CObjectOctMarshal<T> : IPropertyOctMarshal<T> where T : new()
    {
        private readonly IPropertyObjectField<T>[] m_oFields;

        public EOctDataType DataType => EOctDataType.OBJECT;

        public CObjectOctMarshal(IPropertyObjectField<T>[] aFields)
        {
            m_oFields = aFields;
        }

        public void Marshal(COctStream os, byte btPropertyType, T data)
        {
            foreach (IPropertyObjectField<T> oField in m_oFields)
                oField.MarshalTo(os, btPropertyType, data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref T data)
        {
            // A null target gets a fresh T. An existing instance is filled in place.
            if (data == null)
                data = new T();

            foreach (IPropertyObjectField<T> oField in m_oFields)
                oField.UnmarshalFrom(os, btPropertyType, data);
        }
    }
}
