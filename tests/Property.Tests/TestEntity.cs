/*
 * Test entity types for the property serializer. CHero holds one module of each kind under
 * CPropertyID 10 to 19; every module except the nested Stats is built with tag 1, and Unlisted has
 * no ID. CStats is a nested object module with a field map and its own whole-object write and
 * read. CItem is a value that writes itself, used as the value type in Gear, Slots and Bag.
 */
using RENVOTIX;

namespace Property.Tests
{
    /// <summary>
    /// A data module: two basic fields, written through its field map.
    /// </summary>
    public class CStats : CPropertyObjectModule, IOctData, IPropertyDataFieldInitializer
    {
        [CPropertyID(1)] public CPropertyBasicTypeModule<int> Hp = new CPropertyBasicTypeModule<int>(1);
        [CPropertyID(2)] public CPropertyBasicTypeModule<string> Title = new CPropertyBasicTypeModule<string>(1);

        /// <summary>
        /// The map lists Title (ID 2) before Hp (ID 1), so its order is not ID order. Each getter
        /// casts the owner through object because C# does not allow a direct cast from an
        /// unconstrained T to CStats.
        /// </summary>
        public void InitializeProperty<T>(ref IPropertyDataField<T>[] map)
        {
            map = new IPropertyDataField<T>[]
            {
                new CPropertyBasicTypeDataField<T, string>(2, o => ((CStats)(object)o).Title),
                new CPropertyBasicTypeDataField<T, int>(1, o => ((CStats)(object)o).Hp),
            };
        }

        /// <summary>
        /// Writes Hp then Title, and Unmarshal must read them in this same order.
        /// </summary>
        public void MarshalAllFields(COctStream os)
        {
            os.Write(Hp.Value);
            os.Write(Title.Value);
        }

        /// <summary>
        /// Both values are read into locals first and only then assigned to the fields.
        /// </summary>
        public void Unmarshal(COctStream os)
        {
            int nHp = 0;
            string szTitle = null;
            os.Read(ref nHp);
            os.Read(ref szTitle);
            Hp.Value = nHp;
            Title.Value = szTitle;
        }
    }

    /// <summary>
    /// A value that writes itself.
    /// </summary>
    public class CItem : COctData
    {
        public int Id;
        public string Name;

        /// <summary>
        /// Id as an i32, then Name as a string, in the order that Unmarshal reads them back.
        /// </summary>
        public override void MarshalAllFields(COctStream os)
        {
            os.i32(Id);
            os.s(Name);
        }

        public override void Unmarshal(COctStream os)
        {
            Id = os.i32();
            os.s(out Name);
        }
    }

    /// <summary>
    /// An entity with one module of each kind.
    /// </summary>
    public class CHero : CPropertyObjectModule
    {
        [CPropertyID(10)] public CPropertyBasicTypeModule<int> Level = new CPropertyBasicTypeModule<int>(1);
        [CPropertyID(11)] public CPropertyDictionaryModule<string, int> Items = new CPropertyDictionaryModule<string, int>(1);
        [CPropertyID(12)] public CPropertyDKDictionaryModule<int, int, string> Grid = new CPropertyDKDictionaryModule<int, int, string>(1);
        [CPropertyID(13)] public CPropertyListModule<int> Path = new CPropertyListModule<int>(1);
        [CPropertyID(14)] public CPropertyLinkedListModule<string> Log = new CPropertyLinkedListModule<string>(1);
        [CPropertyID(15)] public CPropertyHashSetModule<int> Flags = new CPropertyHashSetModule<int>(1);
        [CPropertyID(16)] public CStats Stats = new CStats();
        [CPropertyID(17)] public CPropertyDictionaryModule<int, CItem> Gear = new CPropertyDictionaryModule<int, CItem>(1);
        [CPropertyID(18)] public CPropertyDKDictionaryModule<int, int, CItem> Slots = new CPropertyDKDictionaryModule<int, int, CItem>(1);
        [CPropertyID(19)] public CPropertyListModule<CItem> Bag = new CPropertyListModule<CItem>(1);
        /// <summary>
        /// Without a CPropertyID this field gets no module serializer, as SerializerTests checks.
        /// </summary>
        public CPropertyBasicTypeModule<int> Unlisted = new CPropertyBasicTypeModule<int>(1);
    }
}
