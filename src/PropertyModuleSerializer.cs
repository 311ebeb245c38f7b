/*
 * Serializer side of the module layer: a creator with a Module ID builds a serializer for a
 * CPropertyEntity<T>, and that serializer writes all or only changed fields of its
 * CPropertyModule.
 */
using System;
using System.Reflection;

namespace RENVOTIX
{
    interface IPropertyModuleSerializerCreator<T>
    where T : CPropertyModule, new()
    {
        UInt16 Module { get; }
        IPropertyModuleSerializer Create(CPropertyEntity<T> oEntity);
    }

    /// <summary>
    /// Disposable, unlike the deserializer interface; ModuleID is the key, Module the instance
    /// written.
    /// </summary>
    public interface IPropertyModuleSerializer : IDisposable
    {
        EPropertyFieldType Type { get; }

        UInt16 ModuleID { get; }
        CPropertyModule Module { get; }

        void MarshalAllFields(COctStream os, byte btSerializerTag);
        void MarshalChangedFields(COctStream os, byte btSerializerTag);
        void ResetChangedFields();
        bool IsAnyFieldChanged();
    }
}
