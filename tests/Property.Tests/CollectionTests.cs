/*
 * Tests the observable collections. Each collection joins a bare CPropertyObjectModule owner with
 * _OnChanged as its callback, and every report lands in m_oCalls. The checks compare the change
 * records each collection keeps with the reports that reach the owner. They also cover the member
 * tags carried by changes inside held modules and the double-key dictionary's counting across its
 * sub dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVOTIX;
using Xunit;

namespace Property.Tests
{
    public class CollectionTests
    {
        private readonly CPropertyObjectModule m_oOwner = new CPropertyObjectModule();
        private readonly List<(CPropertyModule, byte)> m_oCalls = new List<(CPropertyModule, byte)>();

        private void _OnChanged(CPropertyModule oModule, byte btTag)
        {
            m_oCalls.Add((oModule, btTag));
        }

        private void AssertAllFromOwner(int nCount, byte btTag)
        {
            Assert.Equal(nCount, m_oCalls.Count);
            // Every report must name the owner and the collection's own tag, not the changed item.
            Assert.All(m_oCalls, o => Assert.Equal((m_oOwner, btTag), o));
        }

        [Fact]
        public void DictionaryWorksAndReportsEachChange()
        {
            CPDictionary<string, int> oDictionary = new CPDictionary<string, int>(3);
            oDictionary.SetChangedDelegate(m_oOwner, _OnChanged);

            oDictionary.Add("a", 1);
            // Replacing a value records a removal and an addition, "-a;" then "+a;", under a
            // single report.
            oDictionary["a"] = 2;
            oDictionary.Add(new KeyValuePair<string, int>("b", 5));
            // A duplicate key throws and adds no record.
            Assert.Throws<ArgumentException>(() => oDictionary.Add("b", 6));
            Assert.True(oDictionary.Remove("a"));
            Assert.False(oDictionary.Remove("a"));

            Assert.True(oDictionary.TryGetValue("b", out int nValue) && nValue == 5);
            Assert.Contains(new KeyValuePair<string, int>("b", 5), oDictionary);
            KeyValuePair<string, int>[] aCopy = new KeyValuePair<string, int>[1];
            oDictionary.CopyTo(aCopy, 0);
            Assert.Equal("b", aCopy[0].Key);
            Assert.Single(oDictionary);

            oDictionary.Clear();
            Assert.Empty(oDictionary);

            Assert.Equal(new object[] { "+a;", "-a;", "+a;", "+b;", "-a;", "-b;" }, oDictionary.Records);
            // One report on joining the owner, then one per change.
            AssertAllFromOwner(6, 3);

            oDictionary.Records.Clear();
            // Clearing the already empty dictionary with true adds no record.
            oDictionary.Clear(true);
            Assert.Empty(oDictionary.Records);
        }

        [Fact]
        public void HashSetWorksAndReportsEachChange()
        {
            CPHashSet<int> oSet = new CPHashSet<int>(2);
            oSet.SetChangedDelegate(m_oOwner, _OnChanged);
            // Unlike the dictionary, the empty set reports nothing on joining the owner.
            Assert.Empty(m_oCalls);

            Assert.True(oSet.Add(1));
            // Adding an item already present returns false and neither records nor reports.
            Assert.False(oSet.Add(1));
            // A bulk change makes one record holding both items, "+2;+3;", and one report.
            oSet.UnionWith(new[] { 2, 3 });
            Assert.True(oSet.Remove(2));
            Assert.True(oSet.SetEquals(new[] { 1, 3 }) && oSet.Contains(3) && oSet.Count == 2);
            oSet.ExceptWith(new[] { 3 });
            oSet.Clear();

            Assert.Equal(new object[] { "+1;", "+2;+3;", "-2;", "-3;", "-1;" }, oSet.Records);
            AssertAllFromOwner(5, 2);

            // Intersecting and the symmetric difference record what they removed and added.
            CPHashSet<int> oOps = new CPHashSet<int> { 1, 2 };
            // Starting from {1, 2}, the intersection removes 1. The symmetric difference with {2,
            // 3} then removes 2 and adds 3 in one record.
            oOps.IntersectWith(new[] { 2, 3 });
            oOps.SymmetricExceptWith(new[] { 2, 3 });
            Assert.Equal(new object[] { "+1;", "+2;", "-1;", "-2;+3;" }, oOps.Records);
        }

        [Fact]
        public void LinkedListWorksAndReportsEachChange()
        {
            CPLinkedList<string> oList = new CPLinkedList<string>(4);
            oList.SetChangedDelegate(m_oOwner, _OnChanged);

            oList.Add("b");
            // Records name positions: "b" and then "a" are both added at 0, and "c" at 2.
            oList.AddFirst("a");
            oList.AddLast("c");
            Assert.Equal(new[] { "a", "b", "c" }, oList);
            // Removing "b" from the middle yields two records, "=1;" then "-2;", under one report.
            // That is why seven records match seven reports, the one from joining included.
            Assert.True(oList.Remove("b"));
            oList.RemoveLast();
            Assert.Equal("a", oList.First.Value);
            oList.Clear();

            Assert.Equal(new object[] { "+0;", "+0;", "+2;", "=1;", "-2;", "-1;", "-0;" }, oList.Records);
            AssertAllFromOwner(7, 4);
        }

        [Fact]
        public void ChangeInsideAHeldModuleCarriesTheMemberTag()
        {
            CPropertyObjectModule oHeld = new CPropertyObjectModule(1);
            CPDictionary<int, CPropertyModule> oDictionary = new CPDictionary<int, CPropertyModule>(3) { { 2, oHeld } };
            oDictionary.SetChangedDelegate(m_oOwner, _OnChanged);
            // Drops any reports from joining, so only the next call is checked.
            m_oCalls.Clear();

            // Calls the hook that the dictionary set on the held module, as a change inside that
            // module would.
            oHeld.OnModified(oHeld, 1);
            // The report names the held module, and its tag is the module's tag 1 combined by OR
            // with the member tag of key 2.
            Assert.Equal((oHeld, (byte)(1 | CChangeRecord.MemberTag(2))), m_oCalls.Single());

            CPropertyObjectModule oPaired = new CPropertyObjectModule(1);
            CPDKDictionary<int, int, CPropertyModule> oDKDictionary = new CPDKDictionary<int, int, CPropertyModule>(3);
            oDKDictionary.SetChangedDelegate(m_oOwner, _OnChanged);
            oDKDictionary.Add(4, 5, oPaired);
            m_oCalls.Clear();

            oPaired.OnModified(oPaired, 1);
            Assert.Equal((oPaired, (byte)(1 | CDKChangeRecord.MemberTag(4, 5))), m_oCalls.Single());

            oDKDictionary.Remove(4);
            // Removing the outer key unhooks the module, leaving its OnModified null.
            Assert.Null(oPaired.OnModified);

            // A set of the module base type hooks its modules too.
            CPropertyModule oInSet = new CPropertyObjectModule(1);
            CPHashSet<CPropertyModule> oSet = new CPHashSet<CPropertyModule>(3) { oInSet };
            oSet.SetChangedDelegate(m_oOwner, _OnChanged);
            m_oCalls.Clear();
            oInSet.OnModified(oInSet, 1);
            // In a set the member tag comes from the module's hash code.
            Assert.Equal((oInSet, (byte)(1 | CChangeRecord.MemberTag(oInSet.GetHashCode()))), m_oCalls.Single());

            // A module in a linked list is tagged with its own position.
            CPropertyModule oFirst = new CPropertyObjectModule(1);
            CPLinkedList<CPropertyModule> oList = new CPLinkedList<CPropertyModule>(3) { oFirst, new CPropertyObjectModule(1) };
            oList.SetChangedDelegate(m_oOwner, _OnChanged);
            m_oCalls.Clear();
            oFirst.OnModified(oFirst, 1);
            // The first module is at position 0, so its member tag is built from 0.
            Assert.Equal((oFirst, (byte)(1 | CChangeRecord.MemberTag(0))), m_oCalls.Single());
        }

        [Fact]
        public void DoubleKeyDictionaryKeepsItsRulesAndCount()
        {
            CPDKDictionary<string, int, string> oDictionary = new CPDKDictionary<string, int, string>(6);
            oDictionary.SetChangedDelegate(m_oOwner, _OnChanged);

            oDictionary.Add("a", 1, "x");
            oDictionary.Add(new SDoubleKeyValue<string, int, string>("a", 2, "y"));
            Assert.Throws<ArgumentException>(() => oDictionary.Add("a", 1, "z"));
            // Count counts pairs across all keys, not outer keys.
            Assert.Equal(2, oDictionary.Count);
            Assert.Equal(2, oDictionary.Records.Count);

            oDictionary.Set("a", 1, "w");
            oDictionary.Set("b", 1, "v");
            Assert.Equal(3, oDictionary.Count);
            Assert.True(oDictionary.TryGetValue("a", 1, out string szValue) && szValue == "w");
            // Both Set calls record, the overwrite as well as the insert; the overwrite's record
            // is the tuple with both value flags true.
            Assert.Equal(4, oDictionary.Records.Count);
            (byte _, bool bHadValue, bool bHasValue) = ((byte, bool, bool))oDictionary.Records[2];
            Assert.True(bHadValue && bHasValue);
            Assert.Equal("{a,1},{w};{a,2},{y};{b,1},{v};", oDictionary.ToString());

            // Changes made through the sub dictionary from GetOrCreate update the outer Count: two
            // additions give 5, then one removal gives 4.
            IDictionary<int, string> oSub = oDictionary.GetOrCreate("c");
            oSub.Add(9, "s");
            oSub[8] = "t";
            Assert.Equal(5, oDictionary.Count);
            Assert.True(oDictionary.ContainsKey("c", 8));
            oSub.Remove(9);
            Assert.Equal(4, oDictionary.Count);

            // Removing an outer key drops both of its pairs, so Count falls from 4 to 2.
            Assert.True(oDictionary.Remove("a"));
            Assert.False(oDictionary.ContainsKey("a"));
            Assert.Equal(2, oDictionary.Count);
            // A pair whose value differs from the stored one is not removed.
            Assert.False(oDictionary.Remove(new SDoubleKeyValue<string, int, string>("b", 1, "other")));
            Assert.True(oDictionary.Remove("b", 1));
            Assert.Equal(1, oDictionary.Count);
            Assert.Equal(new[] { ("c", 8, "t") }, oDictionary.Select(o => (o.Key, o.SubKey, o.Value)));

            oDictionary.Clear();
            Assert.Equal(0, oDictionary.Count);
            Assert.Empty(oDictionary);
            // Each record here came with exactly one report, so the two counts agree.
            Assert.Equal(oDictionary.Records.Count, m_oCalls.Count);
            Assert.All(m_oCalls, o => Assert.Equal((m_oOwner, (byte)6), o));
        }
    }
}
