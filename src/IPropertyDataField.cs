/*
 * Contract for one field of T_CLASS, identified by PropertyID.
 */
using System;

namespace RENVOTIX
{
    public interface IPropertyDataField<T_CLASS>
    {
        UInt16 PropertyID { get; }

        void Unmarshal(T_CLASS oData, COctStream os, byte btSerializerTag);

        /// <summary>
        /// Unlike Unmarshal, this binds a serializer to one object.
        /// </summary>
        IPropertyDataFieldSerializer CreateDataField(T_CLASS oData);
    }
}
