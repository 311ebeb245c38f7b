/*
 * Stores values under a pair of keys as a dictionary of per-key sub-dictionaries and reports each
 * structural change through _SetModified with a record built from the key pair. Writes go through
 * _Add or Set, which create the sub-dictionary on demand, store the value, record the change and
 * then hook the value. Clear and _Remove unhook values through _OnRemove. When the value type is a
 * property module, a stored value's OnModified is pointed at a closure that forwards its own
 * changes tagged with a member tag made from both key hashes. Enumeration flattens the two levels
 * into SDoubleKeyValue items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace RENVOTIX
{
	public partial class CPDKDictionary<TKey, TSubKey, TValue> : CPropertyObject, IDoubleKeyDictionary<TKey, TSubKey, TValue>, ICollection<SDoubleKeyValue<TKey, TSubKey, TValue>>, IEnumerable<SDoubleKeyValue<TKey, TSubKey, TValue>>, IEnumerable
	{
		/// <summary>
		/// The number of values under all keys; the sub-dictionaries keep it as they change.
		/// </summary>
		public int Count
		{
			get;
			private set;
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Set once per closed generic type by the static constructor, so each TValue gets its own
		/// flag; true when TValue implements IPropertyModule, and only then do _OnAdd and _OnRemove
		/// touch a value's OnModified.
		/// </summary>
		private static bool m_bIsPropertyModule;
		/// <summary>
		/// Maps each outer key to its sub-dictionary. A key stays here with an empty sub-dictionary
		/// after GetOrCreate or after its last sub-key is removed, so ContainsKey(key) is still
		/// true then.
		/// </summary>
		private Dictionary<TKey, CSubDictionary<TSubKey,TValue>> m_oItems;

		static CPDKDictionary()
		{
			m_bIsPropertyModule = typeof(IPropertyModule).IsAssignableFrom(typeof(TValue));
		}

		public CPDKDictionary()
		{
			m_oItems = new Dictionary<TKey, CSubDictionary<TSubKey, TValue>>();
		}
		public CPDKDictionary(byte btTag)
			: base(btTag)
		{
			m_oItems = new Dictionary<TKey, CSubDictionary<TSubKey, TValue>>();
		}

		/// <summary>
		/// Hooks a newly stored value: the closure captures both keys and ORs the module's tag with
		/// CDKChangeRecord.MemberTag of the key and sub-key hashes before passing it to
		/// _SetModified.
		/// </summary>
		private void _OnAdd(TKey oKey, TSubKey oSubKey, TValue oValue)
		{
			if (m_bIsPropertyModule)
			{
				IPropertyModule module = (IPropertyModule)oValue;
				module.OnModified = delegate(CPropertyModule oModule, byte btTag)
				{
					_SetModified(oModule, (byte)(btTag | CDKChangeRecord.MemberTag(oKey.GetHashCode(), oSubKey.GetHashCode())));
				};
			}
		}
		/// <summary>
		/// Clearing OnModified stops a value that has left through Clear, _Remove or a re-hook from
		/// reporting into this dictionary.
		/// </summary>
		private void _OnRemove(TKey oKey, TSubKey oSubKey, TValue oValue)
		{
			if (m_bIsPropertyModule)
			{
				IPropertyModule module = (IPropertyModule)oValue;
				module.OnModified = null;
			}
		}
		/// <summary>
		/// Handles replacement of an existing pair: records MODIFY_1 with flags telling whether the
		/// previous and the new value are non-null, then unhooks the previous value and hooks the
		/// new one. It tests each value's runtime type rather than the static flag.
		/// </summary>
		private void _OnModify(TKey oKey, TSubKey oSubKey, TValue oCurValue, TValue oPrevValue, byte btTag)
		{
			_SetModified(MODIFY_1(oKey, oSubKey, btTag), !(oPrevValue == null), !(oCurValue == null));

			if (oPrevValue is IPropertyModule oPrevModule)
			{
				oPrevModule.OnModified = null;
			}
			if (oCurValue is IPropertyModule oCurModule)
			{
				oCurModule.OnModified = delegate(CPropertyModule oModule, byte btTag1)
				{
					_SetModified(oModule, (byte)(btTag1 | CDKChangeRecord.MemberTag(oKey.GetHashCode(), oSubKey.GetHashCode())));
				};
			}
		}

		private void _Add(TKey key, TSubKey subKey, TValue value)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			// An absent outer key gets a fresh sub-dictionary bound to this owner before the value
			// is added.
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				oSubDictionary = new CSubDictionary<TSubKey, TValue>(this);
				m_oItems.Add(key, oSubDictionary);
			}

			// The sub-dictionary Add runs before the record and the hook, so if it throws, nothing
			// is recorded or hooked.
			oSubDictionary.Add(subKey, value);
			_SetModified(ADD_1(key, subKey));
			_OnAdd(key, subKey, value);
		}

		public void Add(SDoubleKeyValue<TKey, TSubKey, TValue> item)
		{
			_Add(item.Key, item.SubKey, item.Value);
		}
		public void Add(TKey key, TSubKey subKey, TValue value)
		{
			_Add(key, subKey, value);
		}
		/// <summary>
		/// Set overwrites without throwing: an existing pair goes through _OnModify, a new one is
		/// added, recorded and hooked as Add does.
		/// </summary>
		public void Set(TKey key, TSubKey subKey, TValue value)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				oSubDictionary = new CSubDictionary<TSubKey, TValue>(this);
				m_oItems.Add(key, oSubDictionary);
			}

			TValue oPrevValue;
			// The previous value is read before it is overwritten, so _OnModify can unhook it.
			if (oSubDictionary.TryGet(subKey, out oPrevValue))
			{
				oSubDictionary[subKey] = value;
				_OnModify(key, subKey, value, oPrevValue, ADD_1(key, subKey));
			}
			else
			{
				oSubDictionary.Add(subKey, value);
				_SetModified(ADD_1(key, subKey));
				_OnAdd(key, subKey, value);
			}
		}

		public bool Contains(SDoubleKeyValue<TKey, TSubKey, TValue> item)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(item.Key, out oSubDictionary))
			{
				return false;
			}
			return oSubDictionary.ContainsKey(item.SubKey);
		}
		public bool ContainsKey(TKey key, TSubKey subKey)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				return false;
			}
			return oSubDictionary.ContainsKey(subKey);
		}
		public bool ContainsKey(TKey key)
		{
			return m_oItems.ContainsKey(key);
		}
		/// <summary>
		/// Copies in enumeration order and stops without error when the array is full. Example: a
		/// 3-slot array with arrayIndex 1 and five stored pairs receives the first two pairs in
		/// slots 1 and 2.
		/// </summary>
		public void CopyTo(SDoubleKeyValue<TKey, TSubKey, TValue>[] array, int arrayIndex)
		{
			IEnumerator<SDoubleKeyValue<TKey, TSubKey, TValue>> enumerator = GetEnumerator();
			while (enumerator.MoveNext() && arrayIndex < array.Length)
			{
				array[arrayIndex++] = enumerator.Current;
			}
		}

		public IEnumerator<SDoubleKeyValue<TKey, TSubKey, TValue>> GetEnumerator()
		{
			return new Enumerator(this);
		}
		
		/// <summary>
		/// Values are unhooked before the outer map is dropped. Count is reset here because the
		/// sub-dictionaries are discarded whole instead of emptied, and one MODIFY_0 record stands
		/// for the whole clear.
		/// </summary>
		public void Clear()
		{
			foreach (var oKeyValue in m_oItems)
			{
				foreach (var oSubKeyValue in oKeyValue.Value)
				{
					_OnRemove(oKeyValue.Key, oSubKeyValue.Key, oSubKeyValue.Value);
				}
			}
			m_oItems.Clear();
			Count = 0;
			_SetModified(MODIFY_0());
		}

		public bool Remove(SDoubleKeyValue<TKey, TSubKey, TValue> item)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(item.Key, out oSubDictionary))
			{
				return false;
			}
			// The delete record is made once the outer key is found, before the sub-dictionary
			// reports whether the pair was removed.
			_SetModified(DELETE_1(item.Key, item.SubKey));
			return oSubDictionary.Remove(item.SubKey, item.Value);
		}
		public bool Remove(TKey key, TSubKey subKey)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				return false;
			}
			_SetModified(DELETE_1(key, subKey));
			return oSubDictionary.Remove(subKey);
		}
		public bool Remove(TKey key)
		{
			_SetModified(DELETE_0(key));
			return null != _Remove(key);
		}
		/// <summary>
		/// Detaches a whole outer key. Count drops by the sub-dictionary's size in one step because
		/// its values are not removed from it one by one, then each value is unhooked. Example: a
		/// key holding 3 values with Count at 10 leaves Count at 7. Returns null when the key is
		/// absent.
		/// </summary>
		private CSubDictionary<TSubKey, TValue> _Remove(TKey key)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				return null;
			}
			m_oItems.Remove(key);
			Count -= oSubDictionary.Count;
			foreach (var oSubKeyValue in oSubDictionary)
			{
				_OnRemove(key, oSubKeyValue.Key, oSubKeyValue.Value);
			}
			return oSubDictionary;
		}

		/// <summary>
		/// Returns the stored sub-dictionary itself and adds an empty one for an absent key without
		/// any change record. A caller can keep it and read or change this key's entries through
		/// it.
		/// </summary>
		public IDictionary<TSubKey, TValue> GetOrCreate(TKey key)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				oSubDictionary = new CSubDictionary<TSubKey, TValue>(this);
				m_oItems.Add(key, oSubDictionary);
			}
			return oSubDictionary;
		}
		public bool TryGetValue(TKey key, TSubKey subKey, out TValue value)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				value = default(TValue);
				return false;
			}
			return oSubDictionary.TryGetValue(subKey, out value);
		}
		/// <summary>
		/// Hands out the stored sub-dictionary; value is null and the result false when the key is
		/// absent.
		/// </summary>
		public bool TryGet(TKey key, out IDictionary<TSubKey, TValue> value)
		{
			CSubDictionary<TSubKey, TValue> oSubDictionary;
			if (!m_oItems.TryGetValue(key, out oSubDictionary))
			{
				value = null;
				return false;
			}
			value = oSubDictionary;
			return true;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		/// <summary>
		/// Writes each pair as {key,subKey},{value}; with a semicolon after every pair. Example:
		/// key 1, sub-key 2 and value 5 give {1,2},{5};
		/// </summary>
		public override string ToString()
		{
			StringBuilder oText = new StringBuilder();
			foreach (var oKeyValue in m_oItems)
			{
				foreach (var oSubKeyValue in oKeyValue.Value)
				{
					oText.Append("{");
					oText.Append(oKeyValue.Key.ToString());
					oText.Append(",");
					oText.Append(oSubKeyValue.Key.ToString());
					oText.Append("},{");
					oText.Append(oSubKeyValue.Value.ToString());
					oText.Append("};");
				}
			}
			return oText.ToString();
		}

		/// <summary>
		/// Unhooks and re-hooks every stored value so each OnModified gets a fresh closure over its
		/// key pair. It has no effect unless TValue is a property module, since both helpers check
		/// the static flag.
		/// </summary>
		protected override void _SetChangedDelegate(CPropertyObjectModule oParent, DOnPropertyModuleChanged cbOnChanged)
		{
			foreach (var oKeyValue in m_oItems)
			{
				TKey oKey = oKeyValue.Key;
				foreach (var oSubKeyValue in oKeyValue.Value)
				{
					TSubKey oSubKey = oSubKeyValue.Key;
					TValue oValue = oSubKeyValue.Value;
					_OnRemove(oKey, oSubKey, oValue);
					_OnAdd(oKey, oSubKey, oValue);
				}
			}
		}

		private partial class Enumerator : IEnumerator<SDoubleKeyValue<TKey, TSubKey, TValue>>, IEnumerator, IDisposable
		{
			/// <summary>
			/// The owner whose m_oItems is walked. MoveNext creates the two enumerators below
			/// lazily, and Dispose and Reset set them back to null.
			/// </summary>
			private readonly CPDKDictionary<TKey, TSubKey, TValue> m_oOwner;
			private IEnumerator<KeyValuePair<TKey, CSubDictionary<TSubKey, TValue>>> m_oKeyEnumerator;
			private IEnumerator<KeyValuePair<TSubKey, TValue>> m_oSubKeyEnumerator;

			public SDoubleKeyValue<TKey, TSubKey, TValue> Current
			{
				get
				{
					KeyValuePair<TKey, CSubDictionary<TSubKey, TValue>> oKeyVal = m_oKeyEnumerator.Current;
					KeyValuePair<TSubKey, TValue> oSubKeyVal = m_oSubKeyEnumerator.Current;
					return new SDoubleKeyValue<TKey, TSubKey, TValue>(oKeyVal.Key, oSubKeyVal.Key, oSubKeyVal.Value);
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public void Dispose()
			{
				if (null != m_oKeyEnumerator)
				{
					m_oKeyEnumerator.Dispose();
				}
				m_oKeyEnumerator = null;
				if (null != m_oSubKeyEnumerator)
				{
					m_oSubKeyEnumerator.Dispose();
				}
				m_oSubKeyEnumerator = null;
			}
			/// <summary>
			/// Moves through the outer entries until one yields a sub-key. An exhausted
			/// sub-enumerator is disposed and MoveNext recurses to the next outer key, so empty
			/// sub-dictionaries are skipped at one call level each. Example: A{1,2}, B{}, C{3}
			/// yields (A,1), (A,2), (C,3).
			/// </summary>
			public bool MoveNext()
			{
				if (null == m_oKeyEnumerator)
				{
					m_oKeyEnumerator = m_oOwner.m_oItems.GetEnumerator();
				}
				while (null == m_oSubKeyEnumerator)
				{
					if (!m_oKeyEnumerator.MoveNext())
					{
						return false;
					}
					m_oSubKeyEnumerator = m_oKeyEnumerator.Current.Value.GetEnumerator();
				}
				if (!m_oSubKeyEnumerator.MoveNext())
				{
					m_oSubKeyEnumerator.Dispose();
					m_oSubKeyEnumerator = null;
					return MoveNext();
				}
				return true;
			}
			/// <summary>
			/// Nulls both enumerators, so the next MoveNext starts again from the first outer key.
			/// </summary>
			public void Reset()
			{
				m_oKeyEnumerator = null;
				m_oSubKeyEnumerator = null;
			}
		}
	}
}
