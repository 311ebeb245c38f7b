/*
 * Entity-level serializer that holds module serializers keyed by module ID and writes all,
 * selected, or changed modules; IPropertySerializerOctData is a cloneable IOctData that reads and
 * writes itself under a property tag.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    public interface IPropertySerializer : IDisposable
    {
        bool IsDisposed { get; }

        IDictionary<UInt16, IPropertyModuleSerializer> ModuleSerializers { get; }


        void MarshalAllModules(COctStream os);
        /// <summary>
        /// Both overloads choose modules by ID; params lets callers pass IDs inline.
        /// </summary>
        void MarshalModules(COctStream os, params UInt16[] aModuleIDs);
        void MarshalModules(COctStream os, IEnumerable<UInt16> oModuleIDs);

        void MarshalChangedModules(COctStream os);
        /// <summary>
        /// Returns the changed module serializers instead of writing them.
        /// </summary>
        ICollection<IPropertyModuleSerializer> GetChangedModules();
        void ResetChangedModules();
    }

    public interface IPropertySerializerOctData : IOctData, ICloneable
    {
        void MarshalTo(COctStream os, byte btPropertyTag);
        void UnmarshalFrom(COctStream os, byte btPropertyTag);
    }
}
