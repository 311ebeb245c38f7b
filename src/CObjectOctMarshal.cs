namespace RENVOTIX
{
    /// <summary>
    /// Marshals an object field by field through its IPropertyObjectField list.
    /// </summary>
    internal class CObjectOctMarshal<T> : IPropertyOctMarshal<T> where T : new()
    {
        private readonly IPropertyObjectField<T>[] m_oFields;

        public EOctDataType DataType => EOctDataType.OBJECT;

        public void Marshal(COctStream os, byte btPropertyType, T data)
        {
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref T data)
        {
        }
    }
}
