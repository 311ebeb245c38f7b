/*
 * Writes and reads a uint through the stream's u32 calls, reporting UINT32 as its type. The
 * property type byte is ignored.
 */
namespace RENVOTIX
{
    internal class CUInt32OctMarshal : IPropertyOctMarshal<uint>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.UINT32;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, uint data)
        {
            os.u32(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref uint data)
        {
            data = os.u32();
        }
    }
}
