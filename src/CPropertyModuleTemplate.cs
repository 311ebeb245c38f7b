/*
 * Builds per-module deserializers for an entity class. Each creator pairs a module ID with a
 * getter that picks a module from an entity object, and Create returns a deserializer info holding
 * that ID, the entity and a callback. Given an entity object and the decoded info, the callback
 * asserts that the entity holds the object and applies the decoded contents to the module the
 * getter returns. The hash set, list and linked list variants only add; the dictionary ones first
 * apply a clear and removals. The basic variant assigns values, and the data variant hands over
 * the module object itself.
 */
using System;
using System.Collections.Generic;

namespace RENVOTIX
{
    public class CBasicModuleDeserializerCreator<T_CLASS, T_TYPE>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        /// <summary>
        /// Public and readonly: the ID is what Module returns, and the getter maps an entity object
        /// to its value module.
        /// </summary>
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> m_cbGetter;

        public CBasicModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyBasicTypeModule<T_TYPE>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        /// <summary>
        /// Returns the same ID that the created info is built with.
        /// </summary>
        public ushort Module
        {
            get => m_wPropertyModule;
        }

        /// <summary>
        /// The callback captures oEntity, so the info is tied to the entity given here.
        /// </summary>
        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            Action<T_CLASS, CBasicModuleDeserializerInfo<T_CLASS, T_TYPE>> cba = (o, i) =>
            {
                // The assertion only checks that the entity holds this object; the module itself
                // still comes from the getter.
                Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                var oBasicModule = m_cbGetter(o);

                // Each decoded value is assigned in order, so the module ends on the last one.
                // Example: List [3, 5, 9] leaves Value at 9 after three assignments.
                foreach (var oData in i.List)
                    oBasicModule.Value = oData;
            };

            return new CBasicModuleDeserializerInfo<T_CLASS, T_TYPE>(m_wPropertyModule, oEntity, cba);
        }
    }

    public class CDictionaryModuleDeserializerCreator<T_CLASS, TKey, TValue>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyDictionaryModule<TKey, TValue>> m_cbGetter;

        public CDictionaryModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyDictionaryModule<TKey, TValue>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }
		
        public ushort Module
        {
			get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
			Action<T_CLASS, CDictionaryModuleDeserializerInfo<T_CLASS, TKey, TValue>> cba = (o, i) =>
				{
                    Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                    var oDictionaryModule = m_cbGetter(o);

                    // A clear and the removed keys are applied before the entries are added.
                    if (i.Cleared)
                        oDictionaryModule.Clear();
                    foreach (var oKey in i.Removed)
                        oDictionaryModule.Remove(oKey);

                    // Example: Removed [k] with k also in List leaves k in the module with its new
                    // value, because removal runs before the add.
                    foreach (var oData in i.List)
                        oDictionaryModule.Add(oData.Key, oData.Value);
                };

            return new CDictionaryModuleDeserializerInfo<T_CLASS, TKey, TValue>(m_wPropertyModule, oEntity, cba);
        }
    }

    /// <summary>
    /// Applies the same delta as the single-key creator, with every key a (key, subKey) pair.
    /// </summary>
    public class CDKDictionaryModuleDeserializerCreator<T_CLASS, TKey, TSubKey, TValue>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyDKDictionaryModule<TKey, TSubKey, TValue>> m_cbGetter;

        public CDKDictionaryModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyDKDictionaryModule<TKey, TSubKey, TValue>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module
        {
            get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
			Action<T_CLASS, CDKDictionaryModuleDeserializerInfo<T_CLASS, TKey, TSubKey, TValue>> cba = (o, i) =>
			{
				Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                var oDKDictionaryModule = m_cbGetter(o);

                // A clear and the removed pairs are applied before the entries are added.
                if (i.Cleared)
                    oDKDictionaryModule.Clear();
                // Pairs arrive as KeyValuePair(key, subKey) in both Removed and the Dictionary
                // keys, so .Key and .Value split them back into key and subkey.
                foreach (var oKey in i.Removed)
                    oDKDictionaryModule.Remove(oKey.Key, oKey.Value);

                foreach (var oData in i.Dictionary)
                    oDKDictionaryModule.Add(oData.Key.Key, oData.Key.Value, oData.Value);
            };

            return new CDKDictionaryModuleDeserializerInfo<T_CLASS, TKey, TSubKey, TValue>(m_wPropertyModule, oEntity, cba);
        }
    }

    /// <summary>
    /// Carries no clear or removals, so the callback can only add to the module's set.
    /// </summary>
    public class CHashSetModuleDeserializerCreator<T_CLASS, T>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyHashSetModule<T>> m_cbGetter;

        public CHashSetModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyHashSetModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module
        {
			get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
			Action<T_CLASS, CHashSetModuleDeserializerInfo<T_CLASS, T>> cba = (o, i) =>
			{
                Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                var oHashSetModule = m_cbGetter(o);
                
                // Elements already in the module stay, and incoming ones are added alongside them.
                foreach (var oData in i.HashSet)
                    oHashSetModule.Add(oData);
            };

            return new CHashSetModuleDeserializerInfo<T_CLASS, T>(m_wPropertyModule, oEntity, cba);
        }
    }

    public class CListModuleDeserializerCreator<T_CLASS, T>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyListModule<T>> m_cbGetter;

        public CListModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyListModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module
        {
            get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            Action<T_CLASS, CListModuleDeserializerInfo<T_CLASS, T>> cba = (o, i) =>
            {
                Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                var oListModule = m_cbGetter(o);

                // Incoming items are appended after any already in the module, and nothing is
                // cleared first.
                foreach (var oData in i.List)
                    oListModule.Add(oData);
            };

            return new CListModuleDeserializerInfo<T_CLASS, T>(m_wPropertyModule, oEntity, cba);
        }
    }

    public class CLinkedListModuleDeserializerCreator<T_CLASS, T>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, CPropertyLinkedListModule<T>> m_cbGetter;

        public CLinkedListModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, CPropertyLinkedListModule<T>> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module
        {
			get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            Action<T_CLASS, CLinkedListModuleDeserializerInfo<T_CLASS, T>> cba = (o, i) =>
                {
                    Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                    var oLinkedListModule = m_cbGetter(o);

                    // AddLast keeps the incoming order, after any nodes already present.
                    foreach (var oData in i.LinkedList)
                        oLinkedListModule.AddLast(oData);
                };

            return new CLinkedListModuleDeserializerInfo<T_CLASS, T>(m_wPropertyModule, oEntity, cba);
        }
    }

    public class CDataModuleDeserializerCreator<T_CLASS, T_TYPE>
        : IPropertyModuleDeserializerCreator<T_CLASS>
        where T_CLASS : CPropertyModule, new()
        where T_TYPE : CPropertyObjectModule, IOctData
    {
        public readonly ushort m_wPropertyModule;
        public readonly Func<T_CLASS, T_TYPE> m_cbGetter;

        public CDataModuleDeserializerCreator(ushort wPropertyModule, Func<T_CLASS, T_TYPE> cbGetter)
        {
            m_wPropertyModule = wPropertyModule;
            m_cbGetter = cbGetter;
        }

        public ushort Module
        {
			get => m_wPropertyModule;
        }

        public IPropertyModuleDeserializer Create(CPropertyEntity<T_CLASS> oEntity)
        {
            return new CDataModuleDeserializerInfo<T_CLASS, T_TYPE>(m_wPropertyModule, oEntity,
                (o, i) =>
                {
                    Debug.Assert(oEntity.TryGetValue(o, out var oPropertyModule) == true);

                    // The callback does not apply decoded values itself; it assigns the module
                    // object returned by the getter to the info's Data.
                    i.Data = m_cbGetter(o);
                });
        }
    }
}
