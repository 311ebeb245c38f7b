/*
 * CPropertyModule is the base for an entity's property modules: it forwards change reports to its
 * OnModified delegate and offers shared item read and write helpers. Each of the three serializers
 * wraps one module: a single value, a dictionary, or a dictionary keyed by a key pair. Each one
 * subscribes to its module's change event in the constructor, records what changed and passes
 * every change on to the DomainObject's OnChange. It then writes either the whole module or only
 * the changes. Recorded changes accumulate until ResetChangedFields, and Dispose unsubscribes and
 * disposes the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENVOTIX
{
    /// <summary>
    /// A property module of an entity. Its property tag goes with every change it reports; tag 0
    /// marks a change that is not replicated.
    /// </summary>
    public class CPropertyModule : IPropertyModule, IDisposable
    {
        /// <summary>
        /// Set internally; the serializers pass it as the module id to OnChange and compare it in
        /// Equals and GetHashCode.
        /// </summary>
        public ushort ID { get; internal set; }

        /// <summary>
        /// The entity object that owns this module, set when a serializer is bound to it.
        /// </summary>
        public object DomainObject { get; internal set; }

        /// <summary>
        /// Receives the changed module and a tag. Both OnChange overloads and _SetModified call it
        /// only when it is set, and Dispose clears it.
        /// </summary>
        public DOnPropertyModuleChanged OnModified { get; set; }

        /// <summary>
        /// Assigned only by the tagged constructor; the parameterless one leaves it at 0.
        /// </summary>
        public byte PropertyTag { get; }

        public CPropertyModule()
        {
        }

        /// <summary>
        /// Fixes the tag that _SetModified reports for this module's own changes.
        /// </summary>
        public CPropertyModule(byte btPropertyTag)
        {
            PropertyTag = btPropertyTag;
        }

        /// <summary>
        /// Hands a member module's change, named by its module id, on to OnModified.
        /// </summary>
        public void OnChange(ushort wModuleID, EPropertyEvent eEvent, object oKey, object oPrev, byte btTag)
        {
            // Only the module found by _GetModule and the caller's tag reach OnModified. The
            // event, key and previous value are dropped, and PropertyTag is not used here.
            OnModified?.Invoke(_GetModule(wModuleID), btTag);
        }

        /// <summary>
        /// Same as the overload above, for changes keyed by a key pair; the subkey is dropped as
        /// well.
        /// </summary>
        public void OnChange(ushort wModuleID, EPropertyEvent eEvent, object oKey, object oSubKey, object oPrev, byte btTag)
        {
            OnModified?.Invoke(_GetModule(wModuleID), btTag);
        }

        /// <summary>
        /// The base returns this for any id, so without an override every member change is reported
        /// as a change of this module.
        /// </summary>
        protected virtual CPropertyModule _GetModule(ushort wModuleID)
        {
            return this;
        }

        /// <summary>
        /// Reports this module changed, with its own tag.
        /// </summary>
        protected void _SetModified()
        {
            OnModified?.Invoke(this, PropertyTag);
        }

        /// <summary>
        /// Only detaches listeners; ID, DomainObject and PropertyTag keep their values.
        /// </summary>
        public void Dispose()
        {
            OnModified = null;
        }

        /// <summary>
        /// Writes an item as the module serializers do, and as _ReadItem reads it: when T is
        /// IOctData the item writes itself, otherwise it goes through its marshal.
        /// </summary>
        protected static void _WriteItem<T>(COctStream os, T oItem)
        {
            if (typeof(IOctData).IsAssignableFrom(typeof(T)))
                ((IOctData)oItem).MarshalAllFields(os);
            else
                os.Write(oItem);
        }

        /// <summary>
        /// Mirrors _WriteItem. An IOctData item is created with Activator.CreateInstance, so a
        /// reference-type T needs a public parameterless constructor, and then reads itself. Any
        /// other T is read by the stream into default(T).
        /// </summary>
        protected static T _ReadItem<T>(COctStream os)
        {
            T oItem = default(T);
            if (typeof(IOctData).IsAssignableFrom(typeof(T)))
            {
                oItem = Activator.CreateInstance<T>();
                ((IOctData)oItem).Unmarshal(os);
            }
            else
                os.Read(ref oItem);
            return oItem;
        }
    }

    /// <summary>
    /// Tracks one CPropertyBasicTypeModule. Its change event sets a single changed flag and is
    /// forwarded to the owning object, and the value is always written whole.
    /// </summary>
    internal class CPropertyBasicModuleSerializer<T>
        : IPropertyModuleSerializer, IDisposable
    {
        private CPropertyBasicTypeModule<T> m_oData;
        /// <summary>
        /// Set by every value change and cleared only by ResetChangedFields; it gates PROPERTY
        /// output in MarshalChangedFields.
        /// </summary>
        private bool m_bChanged;

        public ushort ModuleID
        {
            get;
        }

        public EPropertyFieldType Type
        {
            get { return CPropertyBasicTypeModule<T>.FieldType; }
        }

        public CPropertyModule Module
        {
            get { return m_oData; }
        }

        public CPropertyBasicModuleSerializer(ushort wModuleID, CPropertyBasicTypeModule<T> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            // The subscription lasts until Dispose removes it, and until then every value change
            // on the module reaches _OnChange.
            m_oData.OnObjectChanged += _OnChange;
        }

        private void _OnChange(T oPrev, byte btTag)
        {
            // DomainObject must already hold a CPropertyModule. If it is null, the call below
            // throws NullReferenceException; any other type throws InvalidCastException. The key
            // slot gets default(T).
            m_bChanged = true;
            ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_ValueChanged, default(T), oPrev, btTag);
        }

        /// <summary>
        /// After this m_oData is null, so members that use it, such as Equals, GetHashCode and the
        /// marshal methods, throw.
        /// </summary>
        public void Dispose()
        {
            m_oData.OnObjectChanged -= _OnChange;
            m_oData.Dispose();
            m_oData = null;
        }

        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            // Layout: the tag and ID are written directly, then a nested value from WriteValueEx
            // that holds the ID again and the current value.
            os.Write(btSerializerTag);
            os.Write(ModuleID);

            os.WriteValueEx(os =>
                {
                    // BRIEF and PROPERTY write the same content; any other tag leaves the nested
                    // value empty.
                    switch (btSerializerTag)
                    {
                        case COctSerializer<T>.BRIEF:
                            os.WriteValue(ModuleID);
                            os.WriteValue(m_oData.Value);

                            break;

                        case COctSerializer<T>.PROPERTY:
                            os.WriteValue(ModuleID);
                            os.WriteValue(m_oData.Value);

                            break;
                    }
                }
            );
        }

        /// <summary>
        /// Writes what MarshalAllFields writes: BRIEF always, PROPERTY only when changed, so the
        /// reader must allow a missing entry.
        /// </summary>
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            // Tags other than BRIEF and PROPERTY write nothing, not even the tag and ID.
            switch(btSerializerTag)
            {
                case COctSerializer<T>.BRIEF:
                    {
                        MarshalAllFields(os, btSerializerTag);
                    }
                    break;

                case COctSerializer<T>.PROPERTY:
                    {
                        if (m_bChanged == true)
                        {

                            MarshalAllFields(os, btSerializerTag);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Until this runs, every PROPERTY pass resends the value, even when it has not changed
        /// again.
        /// </summary>
        public void ResetChangedFields()
        {
            m_bChanged = false;
        }

        public bool IsAnyFieldChanged()
        {
            return m_bChanged;
        }

        /// <summary>
        /// Hash and Equals both go by the module's ID.
        /// </summary>
        public override int GetHashCode()
        {
            return m_oData.ID.GetHashCode();
        }
        /// <summary>
        /// A CPropertyModule with the same ID counts as equal. CPropertyModule keeps reference
        /// Equals, though, so the match holds only in this direction.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CPropertyBasicModuleSerializer<T> po)
                return m_oData.ID.Equals(po.m_oData.ID);

            if (obj is CPropertyModule po1)
                return m_oData.ID.Equals(po1.ID);

            return false;
        }

        /// <summary>
        /// Prints the module's ID, the same value that GetHashCode and Equals compare.
        /// </summary>
        public override string ToString()
        {
            return m_oData.ID.ToString();
        }
    }

    /// <summary>
    /// Sends a dictionary; m_oChangedKeys records keys added or changed (true) or removed (false)
    /// since the last reset, and m_bCleared a clear.
    /// </summary>
    internal class CPropertyDictionaryModuleSerializer<TKey, TValue>
        : IPropertyModuleSerializer, IDisposable
    {
        /// <summary>
        /// Static, so it is set once per closed generic type. It is true when TValue implements
        /// IOctData, and it picks how values are written.
        /// </summary>
        private static bool m_bIsValueSerializerOctData;

        private CPropertyDictionaryModule<TKey, TValue> m_oData;
        private Dictionary<TKey, bool> m_oChangedKeys;
        private bool m_bCleared;

        public ushort ModuleID
        {
            get;
        }

        public EPropertyFieldType Type
        {
            get { return EPropertyFieldType.Dictionary; }
        }

        public CPropertyModule Module
        {
            get { return m_oData; }
        }

        public CPropertyDictionaryModuleSerializer(ushort wModuleID, CPropertyDictionaryModule<TKey, TValue> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            m_oChangedKeys = new Dictionary<TKey, bool>();
            // Every dictionary event from now until Dispose goes through _OnItemChanged.
            m_oData.OnObjectChanged += _OnItemChanged;
        }

        /// <summary>
        /// Logs an error when TValue is neither IOctData, a value type nor string; TKey is not
        /// checked.
        /// </summary>
        static CPropertyDictionaryModuleSerializer()
        {
            bool bIsValueSerializerOctData = typeof(IOctData).IsAssignableFrom(typeof(TValue));
            if (bIsValueSerializerOctData == false)
            {
                if (!typeof(TValue).IsValueType && typeof(TValue) != typeof(string))
                    Debug.LogError($"{typeof(CPropertyDictionaryModule<TKey, TValue>)}의 Value는 Octdata가 아니므로 T는 valuetype 또는 string type만을 지원합니다");
            }

            m_bIsValueSerializerOctData = bIsValueSerializerOctData;
        }

        /// <summary>
        /// A later event overwrites the earlier mark for a key. Example: Add k then Remove k leaves
        /// k false, so it goes out as removed. Remove k then Add k leaves it true, so it goes out
        /// as changed and not as removed.
        /// </summary>
        private void _OnItemChanged(TKey key, EPropertyDictionaryEvent events, TValue prevItemValue, byte btTag)
        {
            switch (events)
            {
                case EPropertyDictionaryEvent.Modify:
                    m_oChangedKeys[key] = true;

                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DictionaryTableItemValueChanged, key, prevItemValue, btTag);
                    break;

                case EPropertyDictionaryEvent.Add:
                    // An added key has no previous value, so default(TValue) is reported in its
                    // place.
                    m_oChangedKeys[key] = true;

                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DictionaryTableItemValueAdded, key, default(TValue), btTag);
                    break;

                // The notification goes out before the key is marked removed; it is sent in the
                // removed keys.
                case EPropertyDictionaryEvent.Remove:
                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DictionaryTableItemValueRemoved, key, prevItemValue, btTag);
                    m_oChangedKeys[key] = false;
                    break;

                // Clearing drops every pending change; the clear itself is sent.
                case EPropertyDictionaryEvent.Clear:
                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DictionaryTableValueCleared, key, prevItemValue, btTag);
                    m_oChangedKeys.Clear();
                    m_bCleared = true;
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes first, then disposes the module and drops the reference, after which
        /// members that use m_oData throw.
        /// </summary>
        public void Dispose()
        {
            m_oData.OnObjectChanged -= _OnItemChanged;
            m_oData.Dispose();
            m_oData = null;
        }

        /// <summary>
        /// Writes whether the table was cleared, then the keys removed, since the last reset; the
        /// reader applies both before the entries that follow.
        /// </summary>
        private void _MarshalRemovedKeys(COctStream os)
        {
            os.WriteValue(m_bCleared);
            os.WriteValue(m_oChangedKeys.Where(o => o.Value == false).Select(o => o.Key).ToList());
        }

        /// <summary>
        /// Unlike MarshalChangedFields, this writes the full table after the removal list. When
        /// TValue is IOctData, the module itself is written, which requires the module to implement
        /// IOctData; otherwise its Dictionary is written.
        /// </summary>
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.WriteValue(btSerializerTag);
            os.WriteValue(ModuleID);
            _MarshalRemovedKeys(os);

            if (m_bIsValueSerializerOctData == true)
                os.WriteValue((IOctData)m_oData);
            else
                os.WriteValue(m_oData.Dictionary);
        }

        /// <summary>
        /// Layout: tag, ID, the clear and the removed keys, count, then key and value for each
        /// changed key still in the table.
        /// </summary>
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            os.WriteValue(btSerializerTag);
            os.WriteValue(ModuleID);
            _MarshalRemovedKeys(os);

            // An empty table writes count 0.
            if (m_oData.Count == 0)
            {
                os.WriteValue(0);
                return;
            }

            // The count comes from the keys marked changed while the loop writes only keys still
            // present, so the two must stay in step or the reader drifts.
            os.WriteValue(m_oChangedKeys.Count(o => o.Value));

            // Example: marks {a: true, b: false} with table {a, c} write count 1 and then only a;
            // c is unmarked and b is absent.
            foreach (var oItem in m_oData)
            {
                if (m_oChangedKeys.ContainsKey(oItem.Key) == false)
                    continue;

                os.WriteValue(oItem.Key);

                if (m_bIsValueSerializerOctData == true)
                    os.WriteValue((IOctData)oItem.Value);
                else
                    os.WriteValue(oItem.Value);
            }
        }

        /// <summary>
        /// Drops every mark and the clear flag, so the next send carries only changes made after
        /// this call.
        /// </summary>
        public void ResetChangedFields()
        {
            m_oChangedKeys.Clear();
            m_bCleared = false;
        }

        /// <summary>
        /// A clear alone counts as a change, even when nothing was added afterwards.
        /// </summary>
        public bool IsAnyFieldChanged()
        {
            return m_bCleared || m_oChangedKeys.Count > 0;
        }
    }

    /// <summary>
    /// Uses the same change tracking as the single-key serializer, marking each (key, subKey) pair
    /// on its own. Unlike that serializer, both marshal methods wrap the body in a nested value
    /// after a tag and ID header.
    /// </summary>
    internal class CPropertyDKDictionaryModuleSerializer<TKey, TSubKey, TValue>
       : IPropertyModuleSerializer, IDisposable
    {
        private static bool m_bIsValueSerializerOctData;

        private CPropertyDKDictionaryModule<TKey, TSubKey, TValue> m_oData;
        private Dictionary<KeyValuePair<TKey, TSubKey>, bool> m_oChangedKeys;
        private bool m_bCleared;

        public ushort ModuleID
        {
            get;
        }

        public EPropertyFieldType Type
        {
            get { return EPropertyFieldType.DoubleKeyDictionary; }
        }

        public CPropertyModule Module
        {
            get { return m_oData; }
        }

        public CPropertyDKDictionaryModuleSerializer(ushort wModuleID, CPropertyDKDictionaryModule<TKey, TSubKey, TValue> oData)
        {
            ModuleID = wModuleID;
            m_oData = oData;
            m_oChangedKeys = new Dictionary<KeyValuePair<TKey, TSubKey>, bool>();
            // Subscribed for the serializer's lifetime; Dispose removes it.
            m_oData.OnObjectChanged += _OnItemChanged;
        }

        static CPropertyDKDictionaryModuleSerializer()
        {
            bool bIsValueSerializerOctData = typeof(IOctData).IsAssignableFrom(typeof(TValue));
            if (bIsValueSerializerOctData == false)
            {
                if (!typeof(TValue).IsValueType && typeof(TValue) != typeof(string))
                    Debug.LogError($"{typeof(CPropertyDKDictionaryModule<TKey, TSubKey, TValue>)}의 Value는 Octdata가 아니므로 T는 valuetype 또는 string type만을 지원합니다");
            }

            m_bIsValueSerializerOctData = bIsValueSerializerOctData;
        }

        /// <summary>
        /// The marks and forwarding follow the single-key serializer, and the subkey goes to the
        /// key-pair OnChange overload.
        /// </summary>
        private void _OnItemChanged(TKey key, TSubKey subKey, EPropertyDKDictionaryEvent events, TValue prevItemValue, byte btTag)
        {
            switch (events)
            {
                case EPropertyDKDictionaryEvent.Modify:
                    m_oChangedKeys[new KeyValuePair<TKey, TSubKey>(key, subKey)] = true;

                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DoubleDictionaryTableItemValueChanged, key, subKey, prevItemValue, btTag);
                    break;

                case EPropertyDKDictionaryEvent.Add:
                    m_oChangedKeys[new KeyValuePair<TKey, TSubKey>(key, subKey)] = true;

                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DoubleDictionaryTableItemValueAdded, key, subKey, default(TValue), btTag);
                    break;

                case EPropertyDKDictionaryEvent.Remove:
                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DoubleDictionaryTableItemValueRemoved, key, subKey, prevItemValue, btTag);

                    m_oChangedKeys[new KeyValuePair<TKey, TSubKey>(key, subKey)] = false;
                    break;

                // Announced with the single-key cleared event; every pending change is dropped and
                // the clear itself is sent.
                case EPropertyDKDictionaryEvent.Clear:
                    ((CPropertyModule)m_oData.DomainObject).OnChange(m_oData.ID, EPropertyEvent.EP_DictionaryTableValueCleared, key, subKey, prevItemValue, btTag);

                    m_oChangedKeys.Clear();
                    m_bCleared = true;
                    break;
            }
        }

        public void Dispose()
        {
            m_oData.OnObjectChanged -= _OnItemChanged;
            m_oData.Dispose();
            m_oData = null;
        }

        /// <summary>
        /// Writes whether the table was cleared, then the pairs removed, since the last reset; the
        /// reader applies both before the entries that follow.
        /// </summary>
        private void _MarshalRemovedKeys(COctStream os)
        {
            os.WriteValue(m_bCleared);
            os.WriteValue(m_oChangedKeys.Where(o => o.Value == false).Select(o => o.Key).ToList());
        }

        /// <summary>
        /// BRIEF writes a non-IOctData table as a plain Dictionary keyed by pairs, while PROPERTY
        /// writes it through the module's own Marshal. Both write the ID and the removals first
        /// inside the nested value.
        /// </summary>
        public void MarshalAllFields(COctStream os, byte btSerializerTag)
        {
            os.Write(btSerializerTag);
            os.Write(ModuleID);

            switch (btSerializerTag)
            {
                case COctSerializer<TValue>.BRIEF:
                    os.WriteValueEx<COctStream>(os =>
                        {
                            os.WriteValue(ModuleID);
                            _MarshalRemovedKeys(os);

                            if (m_bIsValueSerializerOctData == true)
                            {
                                os.WriteValue((IOctData)m_oData);
                            }
                            else
                                os.WriteValue(m_oData.Dictionary as Dictionary<KeyValuePair<TKey, TSubKey>, TValue>);
                        }
                    );

                    break;

                case COctSerializer<TValue>.PROPERTY:
                    m_oData.VerifyKeyValue(null, out Dictionary<KeyValuePair<TKey, TSubKey>, TValue> oCleanedDictionary);

                    os.WriteValueEx(os =>
                        {
                            os.WriteValue(ModuleID);
                            _MarshalRemovedKeys(os);

                            if (m_bIsValueSerializerOctData == true)
                            {
                                os.WriteValue((IOctData)m_oData);
                            }
                            else
                                m_oData.Marshal(os);
                        }
                    );

                    break;
            }
        }

        /// <summary>
        /// BRIEF resends everything. PROPERTY always writes the header and the nested value, even
        /// when no pair changed, and the count is then 0.
        /// </summary>
        public void MarshalChangedFields(COctStream os, byte btSerializerTag)
        {
            switch (btSerializerTag)
            {
                case COctSerializer<TValue>.BRIEF:
                    MarshalAllFields(os, btSerializerTag);
                    break;

                case COctSerializer<TValue>.PROPERTY:
                    os.Write(btSerializerTag);
                    os.Write(ModuleID);
                    os.WriteValueEx(os =>
                        {
                            os.WriteValue(ModuleID);
                            _MarshalRemovedKeys(os);

                            // The return leaves only the nested-stream writer, which still closes
                            // with ID, the removals and a zero count.
                            if (m_oData.Count == 0)
                            {
                                os.WriteValue(0);
                                return;
                            }

                            // The count is taken from the pairs marked changed but only pairs still
                            // in the table are written, so both must match.
                            os.WriteValue(m_oChangedKeys.Count(o => o.Value));

                            // Example: marks {(a,1): true, (a,2): false} with table {(a,1), (b,1)}
                            // write count 1 and only (a,1).
                            foreach (var oItem in m_oData.Dictionary)
                            {
                                if (m_oChangedKeys.ContainsKey(oItem.Key) == false)
                                    continue;

                                os.WriteValue(oItem.Key);

                                if (m_bIsValueSerializerOctData == true)
                                    os.WriteValue((IOctData)oItem.Value);
                                else
                                    os.WriteValue(oItem.Value);
                            }
                        }
                    );
                    break;
            }
        }

        /// <summary>
        /// Clears the marks and the clear flag, as the single-key serializer does.
        /// </summary>
        public void ResetChangedFields()
        {
            m_oChangedKeys.Clear();
            m_bCleared = false;
        }

        /// <summary>
        /// A clear alone counts as a change, even when no pair was added afterwards.
        /// </summary>
        public bool IsAnyFieldChanged()
        {
            return m_bCleared || m_oChangedKeys.Count > 0;
        }
    }
}
