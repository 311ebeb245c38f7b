/*
 * Watches one single-value module: a change with a nonzero tag sets a flag and is passed on
 * through OnChanged with this field's PropertyID and the tag. Both marshal methods write only the
 * raw value, with no tag or ID.
 */
using System;
namespace RENVOTIX
{
    internal class CPropertyBasicTypeFieldSerializer<T_TYPE> : IPropertyDataFieldSerializer, IDisposable
    {
        private CPropertyBasicTypeModule<T_TYPE> m_oData = null;
        private bool m_bChanged = false;

        public event Action<ushort, byte> OnChanged;

        public ushort PropertyID { get; }

        public CPropertyBasicTypeFieldSerializer(ushort wPropertyID, CPropertyBasicTypeModule<T_TYPE> oData)
        {
            PropertyID = wPropertyID;
            m_oData = oData;
            m_oData.OnObjectChanged += this._OnChanged;
        }

        // Event handler
        private void _OnChanged(T_TYPE obj, byte btTag)
        {
            // A zero tag neither sets the flag nor raises OnChanged, so such changes are never
            // marshalled as changes.
            if (btTag == 0) return;
            m_bChanged = true;
            OnChanged?.Invoke(PropertyID, btTag);
        }

        // Resource release
        public void Dispose()
        {
            m_oData.OnObjectChanged -= this._OnChanged;
        }

        // Marshal all fields
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.Write(m_oData.Value);
        }

        // Marshal changed fields
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            // An unchanged field writes nothing, and the flag stays set until ResetChangedFields.
            if (m_bChanged) os.Write(m_oData.Value);
        }

        // Reset change flag
        public void ResetChangedFields() { m_bChanged = false; }

        // Does there have anything data changed
        public bool IsAnyFieldChanged() => m_bChanged;
    }
}
