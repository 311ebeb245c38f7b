/*
 * Writes and reads a byte directly through the stream's u08 calls, reporting UINT8 as its type.
 * The property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CUInt8OctMarshal : IPropertyOctMarshal<byte>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.UINT8;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, byte data)
        {
            os.u08(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref byte data)
        {
            data = os.u08();
        }
    }
}
