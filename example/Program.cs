/*
 * Builds two CHero entities, fills each module of the first, then copies it into the second twice.
 * The first copy is a snapshot written with the BRIEF tag. The second is written with the PROPERTY
 * tag after three edits. One CPropertyDeserializer bound to the second entity reads both streams,
 * so its module deserializers are built once and reused.
 */
using System;
using System.Linq;
using RENVOTIX;

namespace Example
{
    /// <summary>
    /// A data module: its fields are written through the map it fills.
    /// </summary>
    public class CStats : CPropertyObjectModule, IOctData, IPropertyDataFieldInitializer
    {
        /// <summary>
        /// Property id 1 inside CStats; the constructor argument is the property tag handed to the
        /// module's base.
        /// </summary>
        [CPropertyID(1)] public CPropertyBasicTypeModule<int> Hp = new CPropertyBasicTypeModule<int>(1);

        public void InitializeProperty<T>(ref IPropertyDataField<T>[] map)
        {
            // T is generic here, so the lambda casts the owner through object to reach Hp, because
            // a type parameter cannot be cast to CStats directly.
            map = new IPropertyDataField<T>[] { new CPropertyBasicTypeDataField<T, int>(1, o => ((CStats)(object)o).Hp) };
        }

        public void MarshalAllFields(COctStream os) { os.Write(Hp.Value); }

        /// <summary>
        /// Reads back the single field that MarshalAllFields writes, so a field added to one method
        /// must be added to the other at the same position.
        /// </summary>
        public void Unmarshal(COctStream os) { Hp.Value = os.i32(); }
    }

    /// <summary>
    /// An entity with one module of each kind; each module changes with property tag 1.
    /// </summary>
    public class CHero : CPropertyObjectModule
    {
        [CPropertyID(1)] public CPropertyBasicTypeModule<string> Name = new CPropertyBasicTypeModule<string>(1);
        [CPropertyID(2)] public CPropertyDictionaryModule<string, int> Items = new CPropertyDictionaryModule<string, int>(1);
        [CPropertyID(3)] public CPropertyDKDictionaryModule<int, int, string> Map = new CPropertyDKDictionaryModule<int, int, string>(1);
        [CPropertyID(4)] public CPropertyListModule<int> Scores = new CPropertyListModule<int>(1);
        [CPropertyID(5)] public CPropertyLinkedListModule<string> Log = new CPropertyLinkedListModule<string>(1);
        [CPropertyID(6)] public CPropertyHashSetModule<string> Titles = new CPropertyHashSetModule<string>(1);
        [CPropertyID(7)] public CStats Stats = new CStats();

        public override string ToString()
        {
            // Map keys are key and sub-key pairs, so each entry prints as (key,subkey):value, for
            // example (0,1):gate.
            return $"Name={Name.Value} Items=[{string.Join(", ", Items.Select(o => o.Key + ":" + o.Value))}] "
                + $"Map=[{string.Join(", ", Map.Dictionary.Select(o => $"({o.Key.Key},{o.Key.Value}):{o.Value}"))}] "
                + $"Scores=[{string.Join(", ", Scores.Values)}] Log=[{string.Join(", ", Log.Values)}] "
                + $"Titles=[{string.Join(", ", Titles.Values)}] Hp={Stats.Hp.Value}";
        }
    }

    public static class Program
    {
        public static void Main()
        {
            CPropertyEntity<CHero> oServer = new CPropertyEntity<CHero>();
            CPropertyEntity<CHero> oClient = new CPropertyEntity<CHero>();
            // oHero is the server entity's own object, so every edit below lands in oServer.
            CHero oHero = oServer.Object;
            oHero.Name.Value = "Aria";
            oHero.Items.Add("potion", 3);
            oHero.Map.Add(0, 1, "gate");
            oHero.Scores.Add(10);
            oHero.Log.AddLast("arrived");
            oHero.Titles.Add("scout");
            oHero.Stats.Hp.Value = 100;

            // A snapshot of every module, read into the other entity.
            COctStream os = new COctStream();
            new CPropertySerializer<CHero>(oServer, COctSerializer<CHero>.BRIEF).MarshalAllModules(os);
            CPropertyDeserializer<CHero> oDeserializer = new CPropertyDeserializer<CHero>(oClient);
            oDeserializer.Unmarshal(os);
            Console.WriteLine("snapshot: " + oClient.Object);

            // Only what changed goes out, once.
            CPropertySerializer<CHero> oChanges = new CPropertySerializer<CHero>(oServer, COctSerializer<CHero>.PROPERTY);
            // "potion" already holds 3, so Add overwrites it with 2 and raises a Modify event
            // carrying the old value 3.
            oHero.Items.Add("potion", 2);
            oHero.Map.Add(2, 3, "cave");
            // Hp goes from 100 to 75: the setter hands 100 to OnObjectChanged, then marks the
            // module modified.
            oHero.Stats.Hp.Value = 75;
            // A fresh stream, since the first one was read to its end and both its positions sit
            // past the snapshot.
            os = new COctStream();
            oChanges.MarshalChangedModules(os);
            oChanges.ResetChangedModules();
            // The reused deserializer still writes into oClient's object.
            oDeserializer.Unmarshal(os);
            Console.WriteLine("changed:  " + oClient.Object);
        }
    }
}
