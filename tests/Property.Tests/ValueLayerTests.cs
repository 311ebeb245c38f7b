/*
 * Tests the value layer below the module serializers. RoundTrip fetches a per-type marshal from
 * CPropertySerializerOctMarshalManager, writes a value with tag 0, reads it back and requires the
 * stream to be fully consumed. The cases cover primitives and byte order, enums, key pairs,
 * collections, types that implement IPropertySerializerOctData, plain objects written member by
 * member, and nested streams framed with WriteValueEx and ReadValueEx.
 */
using System.Collections.Generic;
using RENVOTIX;
using Xunit;

namespace Property.Tests
{
    public class ValueLayerTests
    {
        /// <summary>
        /// Backed by short with a negative member, so the round trip has to keep the sign of the
        /// underlying type.
        /// </summary>
        public enum EColor : short { Red = -2, Blue = 7 }

        public class CPlain
        {
            /// <summary>
            /// The internal setter is reachable from this assembly, so the test can write 8. A read
            /// still leaves the initializer's 5.
            /// </summary>
            public int Fixed { get; internal set; } = 5;
            public int Level { get; set; }
            public string Name;
        }

        /// <summary>
        /// Stores its value doubled on the wire and ignores the tag: Value 21 writes the i32 42,
        /// and reading 42 gives back 21.
        /// </summary>
        public class CWritesItself : IPropertySerializerOctData
        {
            public int Value;

            public void MarshalTo(COctStream os, byte btPropertyTag) { os.i32(Value * 2); }
            public void UnmarshalFrom(COctStream os, byte btPropertyTag) { Value = os.i32() / 2; }
            public void MarshalAllFields(COctStream os) { MarshalTo(os, 0); }
            public void Unmarshal(COctStream os) { UnmarshalFrom(os, 0); }
            public object Clone() { return new CWritesItself { Value = Value }; }
        }

        private static T RoundTrip<T>(T value)
        {
            COctStream os = new COctStream();
            // The same per-type marshal is fetched for both directions. The IsEnd check fails if
            // the reader takes fewer bytes than the writer produced.
            CPropertySerializerOctMarshalManager.GetMarshal<T>().Marshal(os, 0, value);
            T oRead = default(T);
            CPropertySerializerOctMarshalManager.GetMarshal<T>().Unmarshal(os, 0, ref oRead);
            Assert.True(os.IsEnd);
            return oRead;
        }

        [Fact]
        public void PrimitivesRoundTripThroughTheManager()
        {
            Assert.True(RoundTrip(true));
            Assert.Equal((sbyte)-1, RoundTrip((sbyte)-1));
            Assert.Equal((byte)200, RoundTrip((byte)200));
            Assert.Equal((short)-300, RoundTrip((short)-300));
            Assert.Equal((ushort)65000, RoundTrip((ushort)65000));
            Assert.Equal(-70000, RoundTrip(-70000));
            Assert.Equal(4000000000u, RoundTrip(4000000000u));
            Assert.Equal(-5000000000L, RoundTrip(-5000000000L));
            Assert.Equal(ulong.MaxValue, RoundTrip(ulong.MaxValue));
            Assert.Equal(1.5f, RoundTrip(1.5f));
            Assert.Equal(-2.25, RoundTrip(-2.25));
            Assert.Equal("한글 text", RoundTrip("한글 text"));
            // The empty string and null must come back as different values.
            Assert.Equal("", RoundTrip(""));
            Assert.Null(RoundTrip<string>(null));
        }

        [Fact]
        public void PrimitivesAreLittleEndian()
        {
            COctStream os = new COctStream();
            // The int 0x01020304 is stored as 04 03 02 01, so the first two bytes read are 0x04
            // and 0x03.
            os.Write(0x01020304);
            Assert.Equal((byte)0x04, os.u08());
            Assert.Equal((byte)0x03, os.u08());
        }

        [Fact]
        public void CompoundMarshalsRoundTrip()
        {
            Assert.Equal(EColor.Red, RoundTrip(EColor.Red));
            Assert.Equal(new KeyValuePair<string, int>("a", 3), RoundTrip(new KeyValuePair<string, int>("a", 3)));

            SDoubleKeyValue<int, string, double> oDkv = RoundTrip(new SDoubleKeyValue<int, string, double>(1, "x", 2.5));
            Assert.Equal((1, "x", 2.5), (oDkv.Key, oDkv.SubKey, oDkv.Value));

            // The list keeps its insertion order of 3, 1, 2.
            Assert.Equal(new List<int> { 3, 1, 2 }, RoundTrip(new List<int> { 3, 1, 2 }));
            Assert.Equal(new HashSet<string> { "a", "b" }, RoundTrip(new HashSet<string> { "a", "b" }));
            Dictionary<int, EColor> oDictionary = new Dictionary<int, EColor> { { 1, EColor.Blue }, { 2, EColor.Red } };
            Assert.Equal(oDictionary, RoundTrip(oDictionary));
        }

        [Fact]
        public void SerializerOctDataWritesItself()
        {
            COctStream os = new COctStream();
            os.Write(new CWritesItself { Value = 21 });
            // Reading the raw i32 shows that Write went through MarshalTo's doubling.
            Assert.Equal(42, os.i32());

            os.Write(new CWritesItself { Value = 5 });
            CWritesItself oRead = null;
            // Reading continues after the 42 already taken, so it picks up the second write and
            // halves 10 back to 5.
            os.Read(ref oRead);
            Assert.Equal(5, oRead.Value);
        }

        [Fact]
        public void ObjectIsWrittenMemberByMemberAndGetOnlyMemberIsLeft()
        {
            COctStream os = new COctStream();
            os.Write(new CPlain { Fixed = 8, Level = 9, Name = "n" });

            CPlain oRead = null;
            os.Read(ref oRead);

            // The get-only member comes first: its bytes are read and dropped, not taken.
            Assert.Equal(5, oRead.Fixed);
            Assert.Equal(9, oRead.Level);
            Assert.Equal("n", oRead.Name);
            Assert.True(os.IsEnd);
        }

        [Fact]
        public void NestedStreamIsReadWholeAndRefusedWhenCutShort()
        {
            COctStream os = new COctStream();
            // The byte 42 after the nested block checks that reading the block stops exactly at
            // its end.
            os.WriteValueEx(o => { o.Write((ushort)7); o.s("in"); });
            os.u08(42);

            COctStream oNested = null;
            Assert.True(os.ReadValueEx(ref oNested));
            Assert.Equal((ushort)7, oNested.u16());
            oNested.s(out string szRead);
            Assert.Equal("in", szRead);
            Assert.True(oNested.IsEnd);
            Assert.Equal((byte)42, os.u08());

            COctStream oShort = new COctStream();
            // An i32 of 10 followed by a single byte is too short for ReadValueEx, which must
            // return false and leave the target null.
            oShort.i32(10);
            oShort.u08(1);
            COctStream oNone = null;
            Assert.False(oShort.ReadValueEx(ref oNone));
            Assert.Null(oNone);
        }
    }
}
