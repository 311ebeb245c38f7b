using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Reads the module records that CPropertySerializer writes, [u8 tag][u16 module id][body],
    /// into the modules of one entity.
    /// </summary>
    public class CPropertyDeserializer<T> : IPropertyDeserializer where T : CPropertyObjectModule, new()
    {
        private static List<IPropertyModuleDeserializerCreator<T>> ModuleCreators
        {
            get;
        }

        public IDictionary<ushort, IPropertyModuleDeserializer> ModuleDeserializers { get; }

        static CPropertyDeserializer()
        {
            ModuleCreators = CPropertyEntity<T>.CreateModuleCreators<IPropertyModuleDeserializerCreator<T>>(
                typeof(CBasicModuleDeserializerCreator<,>), typeof(CDictionaryModuleDeserializerCreator<,,>),
                typeof(CDKDictionaryModuleDeserializerCreator<,,,>), typeof(CHashSetModuleDeserializerCreator<,>),
                typeof(CListModuleDeserializerCreator<,>), typeof(CLinkedListModuleDeserializerCreator<,>),
                typeof(CDataModuleDeserializerCreator<,>));
        }

        public CPropertyDeserializer(CPropertyEntity<T> oEntity)
        {
            ModuleDeserializers = new SortedDictionary<ushort, IPropertyModuleDeserializer>();
            foreach (IPropertyModuleDeserializerCreator<T> oCreator in ModuleCreators)
            {
                ModuleDeserializers.Add(oCreator.Module, oCreator.Create(oEntity));
            }
        }

        /// <summary>
        /// Reads records until the stream ends. A module id with no deserializer is logged and ends
        /// the read, since the length of its body is not known.
        /// </summary>
        public void Unmarshal(COctStream os)
        {
            while (!os.IsEnd)
            {
                byte btSerializerTag = os.u08();
                ushort wModuleID = os.u16();
                IPropertyModuleDeserializer oDeserializer;
                if (!ModuleDeserializers.TryGetValue(wModuleID, out oDeserializer))
                {
                    DLog.ErrorFormat("{0}: no module {1}; the rest of the stream is left unread", typeof(T).FullName, wModuleID);
                    return;
                }
                oDeserializer.Unmarshal(os, btSerializerTag);
            }
        }
    }
}
