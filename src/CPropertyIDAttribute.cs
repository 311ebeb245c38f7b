using System;

namespace RENVOTIX
{
    /// <summary>
    /// The id of a module field of an entity, or of a field of a data module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CPropertyIDAttribute : Attribute
    {
        public ushort PropertyID { get; }

        public CPropertyIDAttribute(ushort wPropertyID)
        {
            PropertyID = wPropertyID;
        }
    }
}
