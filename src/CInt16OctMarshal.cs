/*
 * Writes and reads a short through the stream's i16 calls, reporting INT16 as its type. The
 * property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CInt16OctMarshal : IPropertyOctMarshal<short>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.INT16;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, short data)
        {
            os.i16(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref short data)
        {
            data = os.i16();
        }
    }
}
