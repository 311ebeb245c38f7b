/*
 * Writes and reads a ulong through the stream's u64 calls, reporting UINT64 as its type. The
 * property type byte is not used.
 */
namespace RENVOTIX
{
    internal class CUInt64OctMarshal : IPropertyOctMarshal<ulong>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.UINT64;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, ulong data)
        {
            os.u64(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref ulong data)
        {
            data = os.u64();
        }
    }
}
