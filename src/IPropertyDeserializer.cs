/*
 * Stream-level deserializer whose per-module readers are keyed by UInt16 module ID.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    public interface IPropertyDeserializer
    {
        IDictionary<UInt16, IPropertyModuleDeserializer> ModuleDeserializers { get; }

        void Unmarshal(COctStream os);
    }
}
