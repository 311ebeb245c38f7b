/*
 * Defines a per-module deserializer and a creator that builds one for a CPropertyEntity<T>, where
 * T is a CPropertyModule with a parameterless constructor.
 */
using System;
using System.Reflection;

namespace RENVOTIX
{
    interface IPropertyModuleDeserializerCreator<T>
    where T : CPropertyModule, new()
    {
        UInt16 Module { get; }
        IPropertyModuleDeserializer Create(CPropertyEntity<T> oEntity);
    }

    public interface IPropertyModuleDeserializer
    {
        EPropertyFieldType Type { get; }
        UInt16 Module { get; }

        void Unmarshal(COctStream os, byte btSerializerTag);
    }
}
