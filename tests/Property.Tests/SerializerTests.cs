/*
 * Tests CPropertySerializer over a CHero entity. The serializer keeps one module serializer per
 * ID-tagged field of the hero, keyed by that ID. Snapshot, changed-only and chosen-module writes
 * are each checked byte for byte against Records, which writes every module alone and joins the
 * results. Change tracking is driven by mutating the hero's modules, read back through
 * GetChangedModules, and cleared by ResetChangedModules. After Dispose, mutations are no longer
 * tracked.
 */
using System.Collections.Generic;
using System.Linq;
using RENVOTIX;
using Xunit;

namespace Property.Tests
{
    public class SerializerTests
    {
        /// <summary>
        /// The tag given to the constructor becomes the first byte of every record, so these two
        /// values tell the record kinds apart in the byte checks.
        /// </summary>
        private const byte BRIEF = COctSerializer<CHero>.BRIEF;
        private const byte PROPERTY = COctSerializer<CHero>.PROPERTY;

        /// <summary>
        /// Reads one byte at a time until IsEnd, so the stream is drained and a second call on the
        /// same stream returns an empty list.
        /// </summary>
        private static List<byte> Bytes(COctStream os)
        {
            List<byte> oBytes = new List<byte>();
            while (!os.IsEnd) oBytes.Add(os.u08());
            return oBytes;
        }

        /// <summary>
        /// The bytes of each chosen module written alone, one after another, each checked to start
        /// with its record head.
        /// </summary>
        private static List<byte> Records(CPropertySerializer<CHero> oSerializer, params ushort[] aModuleIDs)
        {
            List<byte> oBytes = new List<byte>();
            foreach (ushort wModuleID in aModuleIDs)
            {
                COctStream os = new COctStream();
                oSerializer.MarshalModules(os, wModuleID);
                List<byte> oRecord = Bytes(os);
                // A record head is the tag followed by the module ID as a little-endian u16, so ID
                // 16 gives the bytes tag, 16, 0.
                Assert.Equal(new[] { oSerializer.SerializerTag, (byte)wModuleID, (byte)(wModuleID >> 8) }, oRecord.Take(3));
                oBytes.AddRange(oRecord);
            }
            return oBytes;
        }

        [Fact]
        public void SnapshotWritesARecordForEveryModuleKind()
        {
            CPropertyEntity<CHero> oEntity = new CPropertyEntity<CHero>();
            oEntity.Object.Items.Add("a", 1);
            oEntity.Object.Grid.Add(1, 2, "x");
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oEntity, BRIEF);

            // Keys come back in ID order, 10 through 19, and Unlisted, which has no CPropertyID,
            // gets no entry.
            Assert.Equal(new ushort[] { 10, 11, 12, 13, 14, 15, 16, 17, 18, 19 }, oSerializer.ModuleSerializers.Keys);
            // Both the list module (13) and the linked-list module (14) report List, and the
            // nested CStats reports Object.
            Assert.Equal(new[] { EPropertyFieldType.Int32, EPropertyFieldType.Dictionary, EPropertyFieldType.DoubleKeyDictionary,
                EPropertyFieldType.List, EPropertyFieldType.List, EPropertyFieldType.HashSet, EPropertyFieldType.Object,
                EPropertyFieldType.Dictionary, EPropertyFieldType.DoubleKeyDictionary, EPropertyFieldType.List },
                oSerializer.ModuleSerializers.Values.Select(o => o.Type));
            // By this point the entity's own Stats instance is bound: it carries ID 16 and points
            // back to the hero as its DomainObject.
            Assert.Same(oEntity.Object.Stats, oSerializer.ModuleSerializers[16].Module);
            Assert.Equal((ushort)16, oEntity.Object.Stats.ID);
            Assert.Same(oEntity.Object, oEntity.Object.Stats.DomainObject);

            COctStream os = new COctStream();
            oSerializer.MarshalAllModules(os);
            // The snapshot equals the single-module records in ID order with nothing between them.
            // Records runs after the same Items and Grid entries were added, so both sides see the
            // same state.
            Assert.Equal(Records(oSerializer, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19), Bytes(os));
        }

        [Fact]
        public void ChangedModulesAreWrittenUntilReset()
        {
            CPropertyEntity<CHero> oEntity = new CPropertyEntity<CHero>();
            CHero oHero = oEntity.Object;
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oEntity, PROPERTY);
            List<(CPropertyModule, byte)> oReported = new List<(CPropertyModule, byte)>();
            oHero.OnModified += (oModule, btTag) => oReported.Add((oModule, btTag));
            Assert.False(oSerializer.IsAnyModuleChanged());

            oHero.Level.Value = 5;
            oHero.Items.Add("a", 1);
            oHero.Grid.Add(1, 2, "x");
            oHero.Path.Add(3);
            oHero.Stats.Hp.Value = 7;

            Assert.True(oSerializer.IsAnyModuleChanged());
            // Changing Hp inside Stats marks the whole module 16, while OnModified below names the
            // inner Hp module itself.
            Assert.Equal(new ushort[] { 10, 11, 12, 13, 16 }, oSerializer.GetChangedModules().Select(o => o.ModuleID));
            Assert.Equal(new CPropertyModule[] { oHero.Level, oHero.Items, oHero.Grid, oHero.Path, oHero.Stats.Hp },
                oReported.Select(o => o.Item1).Distinct());
            Assert.All(oReported, o => Assert.Equal(1, o.Item2));

            COctStream os = new COctStream();
            oSerializer.MarshalChangedModules(os);
            // Only the changed modules are written, still as whole records in ID order.
            Assert.Equal(Records(oSerializer, 10, 11, 12, 13, 16), Bytes(os));

            oSerializer.ResetChangedModules();
            Assert.False(oSerializer.IsAnyModuleChanged());
            Assert.Empty(oSerializer.GetChangedModules());
            COctStream oEmpty = new COctStream();
            oSerializer.MarshalChangedModules(oEmpty);
            Assert.True(oEmpty.IsEnd);
        }

        [Fact]
        public void ChangeTrackingRules()
        {
            CPropertyEntity<CHero> oEntity = new CPropertyEntity<CHero>();
            oEntity.Object.Items.Add("old", 1);
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oEntity, PROPERTY);

            // A dictionary sends only the keys changed since the last reset.
            oEntity.Object.Items.Add("new", 2);
            COctStream os = new COctStream();
            oSerializer.MarshalChangedModules(os);
            // C# evaluates tuple elements left to right, so the reads follow the byte order: tag,
            // ID 11, a false flag, the ints 0 and 1, then only the key "new" and its value 2. The
            // entry "old", added before the serializer existed, is not included.
            Assert.Equal((PROPERTY, (ushort)11, false, 0, 1, "new", 2), (os.u08(), os.u16(), Read<bool>(os), os.i32(), os.i32(), Read<string>(os), Read<int>(os)));
            Assert.True(os.IsEnd);

            // A hash set is not sent again after a reset.
            oSerializer.ResetChangedModules();
            oEntity.Object.Flags.Add(4);
            Assert.Equal(new ushort[] { 15 }, oSerializer.GetChangedModules().Select(o => o.ModuleID));
            oSerializer.ResetChangedModules();
            oEntity.Object.Level.Value = 1;
            // After the second reset only Level shows up, so the earlier Flags change does not
            // linger.
            Assert.Equal(new ushort[] { 10 }, oSerializer.GetChangedModules().Select(o => o.ModuleID));

            // A change with tag 0 is not replicated.
            CPropertyListModule<int> oUntagged = new CPropertyListModule<int>();
            CPropertyListModuleSerializer<int> oListSerializer = new CPropertyListModuleSerializer<int>(1, oUntagged);
            oUntagged.Add(1);
            Assert.False(oListSerializer.IsAnyFieldChanged());
        }

        /// <summary>
        /// Wraps the ref overload of Read, starting from default(T), so that reads can sit inside
        /// expressions.
        /// </summary>
        private static T Read<T>(COctStream os)
        {
            T oValue = default(T);
            os.Read(ref oValue);
            return oValue;
        }

        [Fact]
        public void ChosenModulesAreWrittenInTheGivenOrder()
        {
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(new CPropertyEntity<CHero>(), BRIEF);

            COctStream os = new COctStream();
            // The unknown ID 99 is skipped without error, and the rest follow the order given here
            // rather than ID order. The list overload below must give the same bytes.
            oSerializer.MarshalModules(os, 13, 99, 10);
            Assert.Equal(Records(oSerializer, 13, 10), Bytes(os));

            COctStream oFromList = new COctStream();
            oSerializer.MarshalModules(oFromList, new List<ushort> { 13, 99, 10 });
            Assert.Equal(Records(oSerializer, 13, 10), Bytes(oFromList));
        }

        [Fact]
        public void DisposeReleasesTheModuleSerializers()
        {
            CPropertyEntity<CHero> oEntity = new CPropertyEntity<CHero>();
            CHero oHero = oEntity.Object;
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oEntity, PROPERTY);

            oSerializer.Dispose();
            Assert.True(oSerializer.IsDisposed);

            oHero.Level.Value = 2;
            oHero.Items.Add("a", 1);
            oHero.Grid.Add(1, 1, "x");
            oHero.Path.Add(1);
            oHero.Log.AddLast("l");
            oHero.Flags.Add(1);
            // Mutating every collection kind and a basic field after Dispose marks nothing.
            Assert.Empty(oSerializer.GetChangedModules());
        }
    }
}
