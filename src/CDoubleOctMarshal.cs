/*
 * Writes and reads a double through the stream's d64 calls, reporting DOUBLE as its type. The
 * property type byte is not used.
 */
namespace RENVOTIX
{
    internal class CDoubleOctMarshal : IPropertyOctMarshal<double>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.DOUBLE;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, double data)
        {
            os.d64(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref double data)
        {
            data = os.d64();
        }
    }
}
