using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    /// <summary>
    /// Serializes a data object as its module header followed by one tag, id and value record per
    /// registered property.
    /// </summary>
    internal class CPropertyDataModuleSerializer<T> : IPropertyModuleSerializer, IDisposable where T : CPropertyObjectModule
    {
        internal static IPropertyDataField<T>[] PropertyMap { get; private set; }

        private static List<ushort> PropertyIDList { get; } = new List<ushort>();

        private List<IPropertyDataFieldSerializer> m_oObservers = new List<IPropertyDataFieldSerializer>();

        private T m_oData = null;

        private bool m_bChanged = false;

        public ushort ModuleID { get; }

        public EPropertyFieldType Type => EPropertyFieldType.Object;

        public CPropertyModule Module => m_oData;

        public CPropertyDataModuleSerializer(ushort wModuleID, T oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            foreach (IPropertyDataField<T> item in PropertyMap)
            {
                IPropertyDataFieldSerializer oObserver = item.CreateDataField(oData);
                oObserver.OnChanged += this._OnChange;
                m_oObservers.Add(oObserver);
            }
        }

        /// <summary>
        /// Builds the property map once per T; if T lacks the initializer interface the map stays
        /// null and marshalling has no map to walk.
        /// </summary>
        static CPropertyDataModuleSerializer()
        {
            // This class must be derived from interface IPropertyDataFieldInitializer
            if (!typeof(IPropertyDataFieldInitializer).IsAssignableFrom(typeof(T)))
            {
                DLog.ErrorFormat(
                    "Failed to generate data serializer because class {0} has not implemented interface IPropertyDataFieldInitializer",
                    typeof(T).FullName);
            }
            else
            {
                // Initialize the proprety maps for data serializer
                _ReservePropertyMap(1);
                // Needs a public parameterless constructor on T, since a throwaway instance is
                // built only to run the initializer.
                IPropertyDataFieldInitializer oInitializer = (IPropertyDataFieldInitializer)Activator.CreateInstance(typeof(T));
                IPropertyDataField<T>[] arrPropertyMap = PropertyMap;
                // Passed by ref because the initializer may replace the array, for example to
                // resize it.
                oInitializer.InitializeProperty(ref arrPropertyMap);
                PropertyMap = arrPropertyMap;

                // Sort by ascending for the data serializer
                Array.Sort(PropertyMap);

                // Construct a info for debug
                PropertyIDList.Clear();
                // Sets capacity up front so the id list fills without reallocating.
                PropertyIDList.Capacity = PropertyMap.Length;
                foreach (IPropertyDataField<T> item in PropertyMap) PropertyIDList.Add(item.PropertyID);
            }
        }

        // Reserve fields for data serializer
        private static void _ReservePropertyMap(int dwCapacity)
        {
            if (PropertyMap == null) PropertyMap = new IPropertyDataField<T>[0];
            IPropertyDataField<T>[] arrPropertyMap = PropertyMap;
            // Grows by dwCapacity slots while keeping existing entries; a map of length 2 with
            // dwCapacity 1 becomes length 3.
            Array.Resize(ref arrPropertyMap, arrPropertyMap.Length + dwCapacity);
            PropertyMap = arrPropertyMap;
        }

        // Utility function
        private static bool _ContainsPropertyID(ushort wPropertyID)
        {
            // A linear scan; fine for small maps but its cost grows with the number of properties.
            for (int n = 0; n < PropertyMap.Length; ++n)
            {
                if (PropertyMap[n].PropertyID == wPropertyID) return true;
            }

            return false;
        }

        // Event handler
        private void _OnChange(ushort wPropertyID, byte btTag)
        {
            // Any nonzero-tagged field change marks the whole object dirty.
            if (btTag == 0) return;
            m_bChanged = true;
        }

        // Resource release
        public void Dispose()
        {
            foreach (IPropertyDataFieldSerializer item in m_oObservers) item.OnChanged -= this._OnChange;
        }

        // Marshal all fields
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.Write(btSerializerTag);
            os.Write(ModuleID);

            foreach (IPropertyDataFieldSerializer item in m_oObservers) // One field serializer per map entry, in map order
            {
                // Each field repeats the serializer tag before its id, so the reader can tell
                // field records apart.
                os.Write(btSerializerTag);                              // Set field mark 
                os.Write(item.PropertyID);                              // write property id
                item.MarshalAllFields(os, btSerializerTag);
            }
        }

        // Does there have anything data changed
        public bool IsAnyFieldChanged() => m_bChanged;

        // Marshal changed fields
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            if (!m_bChanged)
            {
                return;
            }

            os.Write(btSerializerTag);
            os.Write(ModuleID);

            // Now, we know the data has been changed, but we do not know what field has been changed, so we MarshalAllFields here
            foreach (IPropertyDataFieldSerializer item in m_oObservers)
            {
                os.Write(btSerializerTag);
                os.Write(item.PropertyID);
                item.MarshalAllFields(os, btSerializerTag);
            }
        }

        // Reset change flag
        public void ResetChangedFields() { m_bChanged = false; }
    }
}
