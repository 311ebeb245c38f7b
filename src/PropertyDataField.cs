/*
 * Lists the kinds of property field and defines the serializer contract for one field, which
 * raises OnChanged and writes either all of its fields or only the changed ones.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    public enum EPropertyFieldType
    {
        Bool,

        Int8,
        UInt8,

        Int16,
        UInt16,

        Int32,
        UInt32,

        Int64,
        UInt64,

        Float,
        Double,

        Enum,
        String,


        Dictionary,
        DoubleKeyDictionary,
        HashSet,
        List,

        Object,
    }

    public interface IPropertyDataFieldSerializer : IDisposable
    {

        /// <summary>
        /// Carries a UInt16 field tag and an event byte.
        /// </summary>
        event Action<UInt16/*btFieldTag*/, byte/*btEvent*/> OnChanged;


        UInt16 PropertyID { get; }


        void MarshalAllFields(COctStream os, byte btSerializerTag);
        /// <summary>
        /// Writes only changed fields, while ResetChangedFields clears the changed state.
        /// </summary>
        void MarshalChangedFields(COctStream os, byte btSerializerTag);
        void ResetChangedFields();
        bool IsAnyFieldChanged();
    }
}
