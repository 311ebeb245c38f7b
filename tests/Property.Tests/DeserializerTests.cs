/*
 * Checks that an entity read by CPropertyDeserializer matches the CHero entity that
 * CPropertySerializer wrote. The cases are a full snapshot, change-only rounds separated by
 * ResetChangedModules, and a stream holding an unknown module id. Fill gives every module kind a
 * value, and Contents flattens a hero into lists that compare by value.
 */
using System.Collections.Generic;
using System.Linq;
using RENVOTIX;
using Xunit;

namespace Property.Tests
{
    public class DeserializerTests
    {
        private static object Contents(CHero oHero)
        {
            // Items, Grid, Flags and Gear are sorted by key because their enumeration order need
            // not match between the two entities; lists keep their order, which is part of their
            // value.
            return new object[]
            {
                oHero.Level.Value,
                oHero.Items.OrderBy(o => o.Key).ToList(),
                oHero.Grid.Dictionary.OrderBy(o => o.Key.Key).ThenBy(o => o.Key.Value).ToList(),
                oHero.Path.Values.ToList(),
                oHero.Log.Values.ToList(),
                oHero.Flags.Values.OrderBy(o => o).ToList(),
                (oHero.Stats.Hp.Value, oHero.Stats.Title.Value),
                oHero.Gear.OrderBy(o => o.Key).Select(o => (o.Key, o.Value.Id, o.Value.Name)).ToList(),
                oHero.Slots.Dictionary.Select(o => (o.Key, o.Value.Id, o.Value.Name)).ToList(),
                oHero.Bag.Values.Select(o => (o.Id, o.Name)).ToList(),
            };
        }

        private static void Fill(CHero oHero)
        {
            oHero.Level.Value = 12;
            oHero.Items.Add("sword", 1);
            oHero.Items.Add("shield", 2);
            oHero.Grid.Add(1, 2, "tree");
            // A null value sends a null string through the two-key dictionary's marshal.
            oHero.Grid.Add(3, 4, null);
            oHero.Path.Add(5);
            oHero.Path.Add(6);
            oHero.Log.AddLast("born");
            oHero.Flags.Add(9);
            oHero.Stats.Hp.Value = 80;
            oHero.Stats.Title.Value = "knight";
            oHero.Gear.Add(1, new CItem { Id = 7, Name = "helm" });
            oHero.Slots.Add(0, 1, new CItem { Id = 8, Name = "ring" });
            oHero.Bag.Add(new CItem { Id = 9, Name = "gem" });
        }

        [Fact]
        public void SnapshotOfEveryModuleKindIsReadIntoAnotherEntity()
        {
            CPropertyEntity<CHero> oSource = new CPropertyEntity<CHero>();
            Fill(oSource.Object);
            COctStream os = new COctStream();
            // BRIEF with MarshalAllModules writes every module, and the reader must consume all of
            // it.
            new CPropertySerializer<CHero>(oSource, COctSerializer<CHero>.BRIEF).MarshalAllModules(os);

            CPropertyEntity<CHero> oTarget = new CPropertyEntity<CHero>();
            new CPropertyDeserializer<CHero>(oTarget).Unmarshal(os);

            Assert.True(os.IsEnd);
            Assert.Equal(Contents(oSource.Object), Contents(oTarget.Object));
        }

        [Fact]
        public void ChangesAreBroughtOverOnce()
        {
            CPropertyEntity<CHero> oSource = new CPropertyEntity<CHero>();
            CPropertyEntity<CHero> oTarget = new CPropertyEntity<CHero>();
            Fill(oSource.Object);
            // Both sides start equal, so only the changes below have to travel.
            Fill(oTarget.Object);
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oSource, COctSerializer<CHero>.PROPERTY);
            CPropertyDeserializer<CHero> oDeserializer = new CPropertyDeserializer<CHero>(oTarget);

            oSource.Object.Level.Value = 13;
            oSource.Object.Items.Add("sword", 3);
            oSource.Object.Items.Add("bow", 4);
            // Grid.Add on the existing pair (1, 2) and Grid.Remove join an overwrite, an add and a
            // removal on Items in one round.
            oSource.Object.Grid.Add(1, 2, "rock");
            oSource.Object.Grid.Remove(3, 4);
            oSource.Object.Items.Remove("shield");
            oSource.Object.Stats.Hp.Value = 60;
            COctStream os = new COctStream();
            oSerializer.MarshalChangedModules(os);
            oDeserializer.Unmarshal(os);

            Assert.Equal(Contents(oSource.Object), Contents(oTarget.Object));
            // Add on the existing key "sword" leaves 3 on both sides, so that overwrite crossed
            // over.
            Assert.Equal(3, oTarget.Object.Items.Dictionary["sword"]);

            // A cleared table is cleared on the other side too.
            oSerializer.ResetChangedModules();
            oSource.Object.Items.Clear();
            // A clear followed by an add on Grid tests the order of the two changes: the target
            // must end with only the pair (5, 6).
            oSource.Object.Grid.Clear();
            oSource.Object.Grid.Add(5, 6, "lake");
            os = new COctStream();
            oSerializer.MarshalChangedModules(os);
            oDeserializer.Unmarshal(os);
            Assert.Equal(Contents(oSource.Object), Contents(oTarget.Object));

            oSerializer.ResetChangedModules();
            oTarget.Object.Level.Value = 1;
            COctStream oNothing = new COctStream();
            oSerializer.MarshalChangedModules(oNothing);
            oDeserializer.Unmarshal(oNothing);
            // Level keeps the target's own value 1, so the round after the reset, with no source
            // changes, did not rewrite it.
            Assert.Equal(1, oTarget.Object.Level.Value);
        }

        [Fact]
        public void UnknownModuleIdEndsTheRead()
        {
            COctStream os = new COctStream();
            CPropertyEntity<CHero> oSource = new CPropertyEntity<CHero>();
            oSource.Object.Level.Value = 4;
            CPropertySerializer<CHero> oSerializer = new CPropertySerializer<CHero>(oSource, COctSerializer<CHero>.BRIEF);
            oSerializer.MarshalModules(os, 10);
            // A hand-written record between two real ones: the serializer tag, the unknown module
            // id 99 and an i32 of -1.
            os.u08(COctSerializer<CHero>.BRIEF);
            os.u16(99);
            os.i32(-1);
            oSerializer.MarshalModules(os, 13);

            CPropertyEntity<CHero> oTarget = new CPropertyEntity<CHero>();
            oTarget.Object.Path.Add(1);
            new CPropertyDeserializer<CHero>(oTarget).Unmarshal(os);

            // Level holds 4, so the record before the unknown id was applied.
            Assert.Equal(4, oTarget.Object.Level.Value);
            Assert.Equal(new List<int> { 1 }, oTarget.Object.Path.Values);
            // Reading stopped at id 99, leaving the rest of the stream unread.
            Assert.False(os.IsEnd);
        }
    }
}
