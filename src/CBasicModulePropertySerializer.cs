using System;

namespace RENVOTIX
{
    /// <summary>
    /// These creators return null from Create, so no serializer is produced for basic, dictionary,
    /// hash-set, list, linked-list or data modules through them.
    /// </summary>
    internal class CBasicModuleSerializerCreator<T_CLASS, T_TYPE> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        /// <summary>
        /// Readonly and never assigned beyond its initializer, so Module always reports 0.
        /// </summary>
        public readonly ushort m_wPropertyModule = 0;
        /// <summary>
        /// Readonly and left null; nothing here reads it.
        /// </summary>
        public readonly Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            // Callers must handle a null serializer.
            return null;
        }
    }

    internal class CDictionaryModuleSerializerCreator<T_CLASS, TKey, TValue> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyDictionaryModule<TKey, TValue>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }

    /// <summary>
    /// Null from Create, like the other creators, so the double-keyed dictionary module gets no
    /// serializer from here.
    /// </summary>
    internal class CDKDictionaryModuleSerializerCreator<T_CLASS, TKey, TSubKey, TValue> : IPropertyModuleSerializerCreator<T_CLASS>        
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyDKDictionaryModule<TKey, TSubKey, TValue>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }

    internal class CHashSetModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyHashSetModule<T>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }

    internal class CListModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyListModule<T>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }

    internal class CLinkedListModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyLinkedListModule<T>> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }

    /// <summary>
    /// T_TYPE needs both the object-module base and IOctData, but Create still returns null.
    /// </summary>
    internal class CDataModuleSerializerCreator<T_CLASS, T_TYPE> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
        where T_TYPE  : CPropertyObjectModule, IOctData, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, T_TYPE> m_cbGetter = null;

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return null;
        }
    }
}
