/*
 * Serializes one property entity by keeping a serializer for each of its modules, keyed by ushort
 * module id, and writing all, selected or changed modules to a COctStream under SerializerTag.
 * Module creators are made once per entity type in the static constructor, and each instance uses
 * them to build its own serializers. A handler on the entity object's OnModified raises a shared
 * flag, and ResetChangedModules checks that flag before clearing every module's change marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RENVOTIX
{
    public class CPropertySerializer<T> : IPropertySerializer, IDisposable where T : CPropertyObjectModule, new()
    {
        public const ushort SERIALIZE_VERSION = 1;

        /// <summary>
        /// Set by the OnModified handler and cleared only by ResetChangedModules. It is separate
        /// from each module's own field change marks.
        /// </summary>
        private bool m_bIsAnyModuleChanged = false;

        public bool IsDisposed { get; private set; } = false;
        public byte SerializerTag { get; }
        public IDictionary<ushort, IPropertyModuleSerializer> ModuleSerializers { get; }
        public CPropertyEntity<T> Entity { get; private set; }


        /// <summary>
        /// Built once per closed T by the static constructor and shared by every serializer of that
        /// entity type.
        /// </summary>
        private static List<IPropertyModuleSerializerCreator<T>> ModuleCreators
        {
            get;
        }


        static CPropertySerializer()
        {
            ModuleCreators = CPropertyEntity<T>.CreateModuleCreators<IPropertyModuleSerializerCreator<T>>(
                typeof(CBasicModuleSerializerCreator<,>), typeof(CDictionaryModuleSerializerCreator<,,>),
                typeof(CDKDictionaryModuleSerializerCreator<,,,>), typeof(CHashSetModuleSerializerCreator<,>),
                typeof(CListModuleSerializerCreator<,>), typeof(CLinkedListModuleSerializerCreator<,>),
                typeof(CDataModuleSerializerCreator<,>));
        }

        /// <summary>
        /// Makes one module serializer per [CPropertyID] module field of the entity's object,
        /// keyed and ordered by module id.
        /// </summary>
        public CPropertySerializer(CPropertyEntity<T> oEntity, byte btSerializerTag)
        {
            Entity = oEntity;
            SerializerTag = btSerializerTag;
            // A SortedDictionary yields Values in ascending module id, which fixes the output
            // order of MarshalAllModules, GetChangedModules and MarshalChangedModules.
            ModuleSerializers = new SortedDictionary<ushort, IPropertyModuleSerializer>();
            foreach (IPropertyModuleSerializerCreator<T> oCreator in ModuleCreators)
            {
                // Add throws if two creators report the same module id.
                ModuleSerializers.Add(oCreator.Module, oCreator.Create(oEntity));
            }
            // The handler ignores both the module and the tag and only raises the flag.
            oEntity.Object.OnModified += (oModule, btTag) => _OnChanged(btTag);
        }


        private void _OnChanged(byte btTag)
        {
            m_bIsAnyModuleChanged = true;
        }

        private void _AssignTo(uint data, byte[] buffer, int begin)
        {
        }

        private void _MarshalModules(COctStream os, ICollection<IPropertyModuleSerializer> oModules)
        {
            if (oModules.Count == 0)
            {
                return;
            }
            foreach(var module in oModules)
            {
                module.MarshalAllFields(os, SerializerTag);
            }
        }

        public void MarshalAllModules(COctStream os)
        {
            _MarshalModules(os, ModuleSerializers.Values);
        }

        /// <summary>
        /// Unknown ids are skipped. Output follows the caller's id order, not sorted order, and a
        /// repeated id is written twice.
        /// </summary>
        public void MarshalModules(COctStream os, params ushort[] aModuleIDs)
        {
            IPropertyModuleSerializer[] modules = new IPropertyModuleSerializer[aModuleIDs.Length];
            int j = 0;
            for (int i = 0; i < aModuleIDs.Length; ++i)
            {
                // A miss still sets modules[j] to null, but j does not move, so the next hit
                // overwrites that slot. For ids {3, 9, 5} with 9 unknown, the slots end as [3, 5,
                // null] and the resize trims the array to two.
                if (ModuleSerializers.TryGetValue(aModuleIDs[i], out modules[j]))
                {
                    ++j;
                }
            }
            Array.Resize(ref modules, j);
            _MarshalModules(os, modules);
        }

        public void MarshalModules(COctStream os, IEnumerable<ushort> oModuleIDs)
        {
            List<IPropertyModuleSerializer> modules = new List<IPropertyModuleSerializer>();
            foreach(ushort moduleID in oModuleIDs)
            {
                IPropertyModuleSerializer module;
                if (ModuleSerializers.TryGetValue(moduleID, out module)) {
                    modules.Add(module);
                }
            }
            _MarshalModules(os, modules);
        }

        /// <summary>
        /// Selects on IsAnyFieldChanged, as MarshalChangedModules does.
        /// </summary>
        public ICollection<IPropertyModuleSerializer> GetChangedModules()
        {
            List<IPropertyModuleSerializer> changedModules = new List<IPropertyModuleSerializer>();
            foreach(IPropertyModuleSerializer module in ModuleSerializers.Values)
            {
                if (module.IsAnyFieldChanged())
                {
                    changedModules.Add(module);
                }
            }
            return changedModules;
        }

        /// <summary>
        /// Reports the entity-level flag, not a scan of the modules' IsAnyFieldChanged.
        /// </summary>
        public bool IsAnyModuleChanged()
        {
            return m_bIsAnyModuleChanged;
        }

        /// <summary>
        /// Writes every changed module, in dictionary order. The marks are left in place until
        /// ResetChangedModules runs.
        /// </summary>
        public void MarshalChangedModules(COctStream os)
        {
            foreach(IPropertyModuleSerializer module in ModuleSerializers.Values)
            {
                if (module.IsAnyFieldChanged())
                {
                    module.MarshalChangedFields(os, SerializerTag);
                }
            }
        }

        public void ResetChangedModules()
        {
            // If the entity raised no change since the last reset, the modules' marks are left
            // untouched.
            if (!m_bIsAnyModuleChanged)
            {
                return;
            }
            foreach(IPropertyModuleSerializer module in ModuleSerializers.Values)
            {
                module.ResetChangedFields();
            }
            m_bIsAnyModuleChanged = false;
        }

        public void Dispose()
        {
            // Each module serializer is disposed before IsDisposed turns true.
            foreach (IPropertyModuleSerializer module in ModuleSerializers.Values)
            {
                module.Dispose();
            }
            IsDisposed = true;
        }
    }
}
