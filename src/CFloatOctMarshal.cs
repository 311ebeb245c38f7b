/*
 * Writes and reads a float through the stream's f32 calls, reporting FLOAT as its type. The
 * property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CFloatOctMarshal : IPropertyOctMarshal<float>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.FLOAT;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, float data)
        {
            os.f32(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref float data)
        {
            data = os.f32();
        }
    }
}
