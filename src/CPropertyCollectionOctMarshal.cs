using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Marshals any collection of T that has a parameterless constructor.
    /// </summary>
    public class CPropertyCollectionOctMarshal<TCol, T> : IPropertyOctMarshal<TCol> 
        where TCol : ICollection<T>, new()
    { 
        public EOctDataType DataType => EOctDataType.ENUM;

        public void Marshal(COctStream os, byte btPropertyType, TCol data)
        {
        }

        public void Unmarshal(COctStream os, byte btPropertyType, ref TCol data)
        {
        }
    }
}
