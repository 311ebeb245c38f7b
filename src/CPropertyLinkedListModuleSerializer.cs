/*
 * Serializes a linked-list module as one entry: a serializer tag, ModuleID, an Int32 item count
 * and then each item. Any change raised with a nonzero tag sets one flag. While that flag is set,
 * the changed-fields path sends the whole list again instead of a delta, until ResetChangedFields
 * clears it.
 */
using System;

namespace RENVOTIX
{
    internal class CPropertyLinkedListModuleSerializer<T> : IPropertyModuleSerializer, IDisposable
    {
        /// <summary>
        /// Static per closed generic type, so it is computed once per T; IsSubclassOf is strict, so
        /// a T that is exactly COctData counts as false and its items go through os.Write.
        /// </summary>
        private static bool m_bIsValueSerializerOctData = false;

        private CPropertyLinkedListModule<T> m_oData = null;

        private bool m_bChanged = false;

        public ushort ModuleID { get; }

        public EPropertyFieldType Type => EPropertyFieldType.List;

        public CPropertyModule Module => m_oData;

        public CPropertyLinkedListModuleSerializer(ushort wModuleID, CPropertyLinkedListModule<T> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            m_oData.OnObjectChanged += this._OnChanged;
        }

        static CPropertyLinkedListModuleSerializer()
        {
            m_bIsValueSerializerOctData = typeof(T).IsSubclassOf(typeof(COctData));
        }

        // Event handler
        private void _OnChanged(byte btTag)
        {
            // Zero-tag changes are ignored, so they never make the list count as changed.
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

            // The count is unknown until the loop ends, so a zero is written here and later
            // overwritten at this position; with three items the slot reads 3 after SetWriteInt32.
            int nCountPos   = os.WritePos;      // Recored total count address
            int nTotalCount = 0;                // Record total count number

            os.Write(nTotalCount);              // Reserve total count address

            // COctData items marshal all of their own fields after the count rather than being
            // written as a single value.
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
            // With nothing changed the module writes nothing, not even its tag or ModuleID.
            if (!m_bChanged)
            {
                return;
            }

            os.Write(btSerializerTag);                      // Set field mark 
            os.Write(ModuleID);

            int nCountPos   = os.WritePos;                  // Record total count address
            int nTotalCount = 0;                            // Total count number

            os.Write(nTotalCount);                          // Reserve total count address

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
