/*
 * Writes and reads a ushort through the stream's u16 calls, reporting UINT16 as its type. The
 * property type byte is not used.
 */
namespace RENVOTIX
{
    internal class CUInt16OctMarshal : IPropertyOctMarshal<ushort>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.UINT16;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, ushort data)
        {
            os.u16(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref ushort data)
        {
            data = os.u16();
        }
    }
}
