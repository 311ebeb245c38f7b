/*
 * Serializes a list module in the same layout as the linked-list serializer: serializer tag,
 * ModuleID, a back-patched Int32 count, then each item. Items are written as plain values, or by
 * their own MarshalAllFields when the item type derives from COctData. One change flag, set by
 * nonzero-tag events, decides whether the changed-fields path emits anything, and when it does it
 * resends every item.
 */
using System;

namespace RENVOTIX
{
    internal class CPropertyListModuleSerializer<T> : IPropertyModuleSerializer, IDisposable
    {
        /// <summary>
        /// Decided once per T by the static constructor; the strict subclass test treats COctData
        /// itself as a plain value.
        /// </summary>
        private static bool m_bIsValueSerializerOctData = false;

        private CPropertyListModule<T> m_oData = null;

        private bool m_bChanged = false;

        public ushort ModuleID { get; }

        /// <summary>
        /// Reports List just like the linked-list serializer, so the two are not told apart by
        /// Type.
        /// </summary>
        public EPropertyFieldType Type => EPropertyFieldType.List;

        public CPropertyModule Module => m_oData;

        public CPropertyListModuleSerializer(ushort wModuleID, CPropertyListModule<T> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            m_oData.OnObjectChanged += this._OnChanged;
        }

        static CPropertyListModuleSerializer()
        {
            m_bIsValueSerializerOctData = typeof(T).IsSubclassOf(typeof(COctData));
        }

        // Event handler
        private void _OnChanged(byte btTag)
        {
            // A change with tag zero leaves the flag as it was.
            if (btTag == 0) return;
            m_bChanged = true;
        }

        // Resource release
        public void Dispose()
        {
            if (m_oData != null) m_oData.OnObjectChanged -= this._OnChanged;
        }

        // Marshal all items
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.Write(btSerializerTag);
            os.Write(ModuleID);

            // WritePos is taken before the placeholder, so SetWriteInt32 later overwrites exactly
            // those bytes; an empty list leaves the slot at 0.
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

            os.SetWriteInt32(nTotalCount, nCountPos);       // Write back count
        }

        // Marshal changed items
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            // Returning here writes no header at all, so a reader sees no entry for an unchanged
            // list.
            if (!m_bChanged)
            {
                return;
            }

            os.Write(btSerializerTag);                      // Set field mark 
            os.Write(ModuleID);

            int nCountPos   = os.WritePos;                  // Record total count address
            int nTotalCount = 0;                            // Total count number

            os.Write(nTotalCount);                          // Reserve total count address

            // No delta is kept: the whole list follows, the same as in MarshalAllFields.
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

            os.SetWriteInt32(nTotalCount, nCountPos);       // Write back count
        }

        // Reset change flag
        public void ResetChangedFields() { m_bChanged = false; }

        // Does there have anything data changed
        public bool IsAnyFieldChanged() => m_bChanged;
    }
}
