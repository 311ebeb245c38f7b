/*
 * Creators that turn a module number and a getter delegate into a module serializer for one
 * entity. Create runs the getter on the entity's Object and hands the module and the number to the
 * entity's Bind. It then builds the serializer that matches the module type from Bind's result,
 * using the same number. The seven creators share this shape and differ only in the module type
 * the getter returns and the serializer they build. Through
 * IPropertyModuleSerializerCreator<T_CLASS> a caller can hold them side by side and call Create
 * once per entity.
 */
using System;

namespace RENVOTIX
{
    /// <summary>
    /// Each creator binds its module of the entity's object and makes the module's serializer.
    /// </summary>
    internal class CBasicModuleSerializerCreator<T_CLASS, T_TYPE> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        /// <summary>
        /// Set once by the constructor; the same value goes to Bind, becomes the serializer's
        /// ModuleID and is reported by Module, so all three always agree.
        /// </summary>
        public readonly ushort m_wPropertyModule = 0;
        /// <summary>
        /// Picks this creator's module out of the entity's object; it is not checked here, so a
        /// null delegate only fails when Create invokes it.
        /// </summary>
        public readonly Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> m_cbGetter = null;

        public CBasicModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        /// <summary>
        /// Lets a caller read which module number a creator stands for without creating a
        /// serializer.
        /// </summary>
        public ushort Module => m_wPropertyModule;

        /// <summary>
        /// Each call builds a fresh serializer, and the serializer constructors shown subscribe to
        /// the module's change event; disposing the returned serializer removes that subscription.
        /// </summary>
        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            // The getter runs first, then Bind, then the serializer constructor; whatever Bind
            // returns, not the getter's result directly, is the module the serializer watches.
            return new CPropertyBasicModuleSerializer<T_TYPE>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    internal class CDictionaryModuleSerializerCreator<T_CLASS, TKey, TValue> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyDictionaryModule<TKey, TValue>> m_cbGetter = null;

        public CDictionaryModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyDictionaryModule<TKey, TValue>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            // Dictionary modules take the same binding path under the same module number; only the
            // generic key and value types differ.
            return new CPropertyDictionaryModuleSerializer<TKey, TValue>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    internal class CDKDictionaryModuleSerializerCreator<T_CLASS, TKey, TSubKey, TValue> : IPropertyModuleSerializerCreator<T_CLASS>        
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyDKDictionaryModule<TKey, TSubKey, TValue>> m_cbGetter = null;

        public CDKDictionaryModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyDKDictionaryModule<TKey, TSubKey, TValue>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return new CPropertyDKDictionaryModuleSerializer<TKey, TSubKey, TValue>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    internal class CHashSetModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyHashSetModule<T>> m_cbGetter = null;

        public CHashSetModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyHashSetModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            // Hash sets use the same path; the set serializer built here resends the whole set
            // whenever anything changed.
            return new CPropertyHashSetModuleSerializer<T>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    internal class CListModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyListModule<T>> m_cbGetter = null;

        public CListModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyListModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return new CPropertyListModuleSerializer<T>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    internal class CLinkedListModuleSerializerCreator<T_CLASS, T> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        public readonly Func<T_CLASS, CPropertyLinkedListModule<T>> m_cbGetter = null;

        public CLinkedListModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyLinkedListModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return new CPropertyLinkedListModuleSerializer<T>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }

    /// <summary>
    /// T_TYPE needs both the object-module base and IOctData.
    /// </summary>
    internal class CDataModuleSerializerCreator<T_CLASS, T_TYPE> : IPropertyModuleSerializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
        where T_TYPE  : CPropertyObjectModule, IOctData, new()
    {
        public readonly ushort m_wPropertyModule = 0;
        /// <summary>
        /// Here the getter returns the module object itself rather than a basic or collection
        /// wrapper.
        /// </summary>
        public readonly Func<T_CLASS, T_TYPE> m_cbGetter = null;

        public CDataModuleSerializerCreator(ushort wPropertyModule, Func<T_CLASS, T_TYPE> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module => m_wPropertyModule;

        public IPropertyModuleSerializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            // Before the first CPropertyDataModuleSerializer<T_TYPE> is built, its static
            // constructor makes one T_TYPE through Activator.CreateInstance, which the new()
            // constraint allows, and lets it fill the shared field map.
            return new CPropertyDataModuleSerializer<T_TYPE>(m_wPropertyModule, oEntity.Bind(m_wPropertyModule, m_cbGetter(oEntity.Object)));
        }
    }
}
