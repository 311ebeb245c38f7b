using System.Collections.Generic;

namespace RENVOTIX
{
	/// <summary>
	/// The change records of CPDKDictionary, its sub-dictionaries and the enumerator's constructor.
	/// A record is one byte: the operation in the two high bits, the keys' hash in the rest.
	/// </summary>
	public partial class CPDKDictionary<TKey, TSubKey, TValue>
	{
		private const byte OP_ADD = 0x40;
		private const byte OP_DELETE = 0x80;
		private const byte OP_MODIFY = 0xC0;

		private static int _Hash(TKey key, TSubKey subKey)
		{
			return (key.GetHashCode() * 31 + subKey.GetHashCode()) & 0x3F;
		}

		private static byte ADD_1(TKey key, TSubKey subKey)
		{
			return (byte)(OP_ADD | _Hash(key, subKey));
		}
		private static byte DELETE_1(TKey key, TSubKey subKey)
		{
			return (byte)(OP_DELETE | _Hash(key, subKey));
		}
		private static byte DELETE_0(TKey key)
		{
			return (byte)(OP_DELETE | (key.GetHashCode() & 0x3F));
		}
		private static byte MODIFY_1(TKey key, TSubKey subKey, byte btTag)
		{
			return (byte)(OP_MODIFY | ((_Hash(key, subKey) ^ btTag) & 0x3F));
		}
		private static byte MODIFY_0()
		{
			return OP_MODIFY;
		}

		/// <summary>
		/// The values under one key. Every change of its size, through this class or through
		/// IDictionary, is counted in the owner's Count.
		/// </summary>
		private class CSubDictionary<TSub, TVal> : Dictionary<TSub, TVal>, IDictionary<TSub, TVal>
		{
			private readonly CPDKDictionary<TKey, TSubKey, TValue> m_oOwner;

			public CSubDictionary(CPDKDictionary<TKey, TSubKey, TValue> oOwner)
			{
				m_oOwner = oOwner;
			}

			public new TVal this[TSub key]
			{
				get
				{
					return base[key];
				}
				set
				{
					if (!ContainsKey(key))
					{
						++m_oOwner.Count;
					}
					base[key] = value;
				}
			}

			public new void Add(TSub key, TVal value)
			{
				base.Add(key, value);
				++m_oOwner.Count;
			}
			public new bool Remove(TSub key)
			{
				if (!base.Remove(key))
				{
					return false;
				}
				--m_oOwner.Count;
				return true;
			}
			/// <summary>
			/// Removes the sub key only while it holds this value.
			/// </summary>
			public bool Remove(TSub key, TVal value)
			{
				return ((ICollection<KeyValuePair<TSub, TVal>>)this).Remove(new KeyValuePair<TSub, TVal>(key, value));
			}
			public new void Clear()
			{
				m_oOwner.Count -= Count;
				base.Clear();
			}
			public bool TryGet(TSub key, out TVal value)
			{
				return TryGetValue(key, out value);
			}

			void ICollection<KeyValuePair<TSub, TVal>>.Add(KeyValuePair<TSub, TVal> item)
			{
				Add(item.Key, item.Value);
			}
			bool ICollection<KeyValuePair<TSub, TVal>>.Remove(KeyValuePair<TSub, TVal> item)
			{
				return TryGetValue(item.Key, out TVal value) && EqualityComparer<TVal>.Default.Equals(value, item.Value) && Remove(item.Key);
			}
		}

		private partial class Enumerator
		{
			public Enumerator(CPDKDictionary<TKey, TSubKey, TValue> oOwner)
			{
				m_oOwner = oOwner;
			}
		}
	}
}
