/*
 * Writes a string through the stream's s call and reads it back through its out overload. How the
 * string is laid out is left to the stream.
 */
namespace RENVOTIX
{
    internal class CStringOctMarshal : IPropertyOctMarshal<string>
    {
        public EOctDataType DataType
        {
            get
            {
                return EOctDataType.STRING;
            }
        }

        public void Marshal(COctStream os, byte btPropertyType, string data)
        {
            os.s(data);
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref string data)
        {
            os.s(out data);
        }
    }
}
