using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Serializes a hash-set module as tag, module id, an int32 element count, then each element in
    /// enumeration order.
    /// </summary>
    internal class CPropertyHashSetModuleSerializer<T> : IPropertyModuleSerializer, IDisposable
    {
        private static bool m_bIsValueSerializerOctData = false;

        private CPropertyHashSetModule<T> m_oData = null;

        private Dictionary<T, bool> m_oChangedKeys = null;

        private bool m_bCleared = false;

        public ushort ModuleID { get; }

        public EPropertyFieldType Type => EPropertyFieldType.HashSet;

        public CPropertyModule Module => m_oData;

        public CPropertyHashSetModuleSerializer(ushort wModuleID, CPropertyHashSetModule<T> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            m_oChangedKeys = new Dictionary<T, bool>();
            m_oData.OnObjectChanged += this._OnItemChanged;
        }

        static CPropertyHashSetModuleSerializer()
        {
            // Decided once per closed generic type; when true, each element writes its own fields
            // instead of going through os.Write.
            m_bIsValueSerializerOctData = typeof(T).IsSubclassOf(typeof(COctData));
        }

        // Event handler
        private void _OnItemChanged(T key, EPropertySetEvent events, byte btTag)
        {
            // A zero tag marks a change that should not be replicated, so it is not recorded.
            if (btTag == 0) return;

            if (events == EPropertySetEvent.Clear)
            {
                // A clear drops every pending key change rather than recording one entry per key, and
                // is sent as the whole set.
                m_oChangedKeys.Clear();
                m_bCleared = true;
                return;
            }

            // True records a removal and false an add or update; a later event for the same key
            // overwrites the earlier one.
            m_oChangedKeys[key] = events == EPropertySetEvent.Remove;
        }

        // Resource release
        public void Dispose()
        {
            if (m_oData != null) m_oData.OnObjectChanged -= this._OnItemChanged;
        }

        // Marshal all items
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.Write(btSerializerTag);
            os.Write(ModuleID);

            // The count is not known until the loop ends, so its position is kept and an int32
            // placeholder is written first.
            int nCountPos   = os.WritePos;      // Recored total count address
            int nTotalCount = 0;                // Record total count number

            os.Write(nTotalCount);              // Reserve total count address

            if (m_bIsValueSerializerOctData)
            {
                foreach (T value in m_oData.Values)
                {
                    ((COctData)(object)value).MarshalAllFields(os);
                    ++nTotalCount;
                }
            }
            else
            {
                foreach (T value in m_oData.Values)
                {
                    os.Write(value);
                    ++nTotalCount;
                }
            }

            // Patches the placeholder in place; the write position stays after the last element.
            os.SetWriteInt32(nTotalCount, nCountPos);       // Write back count
        }

        // Marshal changed items
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            // Nothing is written when the module has events enabled or neither a key changed nor the
            // set was cleared, so the reader sees no entry for this module.
            if (!IsAnyFieldChanged())
            {
                return;
            }

            os.Write(btSerializerTag);                      // Set field mark 
            os.Write(ModuleID);

            int nCountPos   = os.WritePos;                  // Record total count address
            int nTotalCount = 0;                            // Total count number

            os.Write(nTotalCount);                          // Reserve total count address

            // Marshal the whole set
            ISet<T> setOct = new HashSet<T>();

            if (m_bIsValueSerializerOctData)
            {
                foreach (T obj in m_oData.Values) setOct.Add(obj);
                foreach (T obj in setOct)
                {
                    ((COctData)(object)obj).MarshalAllFields(os);
                    ++nTotalCount;
                }
            }
            else
            {
                foreach (T obj in m_oData.Values) setOct.Add(obj);
                foreach (T obj in setOct)
                {
                    os.Write(obj);
                    ++nTotalCount;
                }
            }

            os.SetWriteInt32(nTotalCount, nCountPos);       // Write back count
        }

        // Reset change flag
        public void ResetChangedFields()
        {
            m_oChangedKeys.Clear();
            m_bCleared = false;
        }

        // Does there have anything data changed
        public bool IsAnyFieldChanged() => m_oData.WithEvents ? false : m_bCleared || m_oChangedKeys.Count > 0;
    }
}
