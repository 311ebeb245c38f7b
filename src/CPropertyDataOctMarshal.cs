/*
 * Hands the stream to the data object's own MarshalTo and UnmarshalFrom, so that type sets the
 * byte layout. Reading into null first creates a new T.
 */
namespace RENVOTIX
{
    public class CPropertyDataOctMarshal<T> : IPropertyOctMarshal<T> where T : class, IPropertySerializerOctData, new()
    {
        public EOctDataType DataType => EOctDataType.DATA;

        public void Marshal(COctStream os, byte btPropertyType, T data)
        {
            data.MarshalTo(os, btPropertyType);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref T data)
        {
            if (data == null)
                data = new T();

            data.UnmarshalFrom(os, btPropertyType);
        }
    }
}
