// Stand-in for the game's API (namespace Verse): only what the mod calls, doing the game's work plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public class Def
    {
        public string defName, label, description;
    }

    public class ThingDef : Def
    {
        public RaceProperties race;
    }

    public class RaceProperties
    {
        public bool Animal, Humanlike;
    }

    public class DesignationDef : Def
    {
    }

    public class SoundDef : Def
    {
    }

    // Every loaded def; a later def of the same type and defName replaces the earlier one.
    public static class DefDatabase
    {
        internal static List<Def> all = new();

        internal static void Add(Def def)
        {
            all.RemoveAll(d => d.GetType() == def.GetType() && d.defName == def.defName);
            all.Add(def);
        }

        internal static Def Named(Type type, string defName) =>
            all.FirstOrDefault(d => type.IsInstanceOfType(d) && d.defName == defName);
    }

    public static class DefDatabase<T> where T : Def
    {
        public static IEnumerable<T> AllDefs => DefDatabase.all.OfType<T>();

        /// <summary>
        /// A missing def throws FormatException here; the game's GetNamed logs an error and returns
        /// null.
        /// </summary>
        internal static T GetNamed(string defName) =>
            (T)DefDatabase.Named(typeof(T), defName) ?? throw new FormatException("no " + typeof(T).Name + " " + defName);
    }

    // A loaded mod (the game itself first) and its own defs.
    public class ModContent
    {
        public string name;
        public List<Def> defs = new();

        public DefSet<T> DefSetOf<T>() where T : Def => new DefSet<T>(defs.OfType<T>().ToList());
    }

    public class DefSet<T> where T : Def
    {
        private List<T> defs;

        public DefSet(List<T> defs)
        {
            this.defs = defs;
        }

        public T DefNamed(string defName, bool errorOnFail = true)
        {
            T def = defs.LastOrDefault(d => d.defName == defName);
            if (def == null && errorOnFail)
            {
                Log.Error("no def named " + defName);
            }
            return def;
        }
    }

    public static class LoadedModManager
    {
        public static List<ModContent> LoadedMods = new();
    }

    internal static class GenTypes
    {
        public static Type GetTypeInAnyAssembly(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
    }

    public static class Log
    {
        public static void Warning(string text) => Console.WriteLine("warning: " + text);

        public static void Error(string text) => Console.WriteLine("error: " + text);

        public static void Notify_Exception(Exception e) => Console.WriteLine("exception: " + e.Message);
    }

    public static class GenText
    {
        // Keyed texts of the loaded language files.
        internal static Dictionary<string, string> keyed = new();

        public static string Translate(this string key) => keyed.TryGetValue(key, out string text) ? text : key;

        public static string CapitalizeFirst(this string s) => string.IsNullOrEmpty(s) ? s : char.ToUpper(s[0]) + s.Substring(1);

        public static Rect ContractedBy(this Rect r, float margin) =>
            new Rect(r.x + margin, r.y + margin, r.width - 2f * margin, r.height - 2f * margin);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class UnsavedAttribute : Attribute
    {
    }

    public interface IExposable
    {
        void ExposeData();
    }

    public interface ILoadReferenceable
    {
        string GetUniqueLoadID();
    }

    // One game, one map.
    public static class Find
    {
        public static Map Map;
        public static WindowStack WindowStack;
        public static ListerPawns ListerPawns => Map.listerPawns;
        public static DesignationManager DesignationManager => Map.designationManager;
        public static AreaManager AreaManager => Map.areaManager;
    }

    public class Map
    {
        public List<MapComponent> components = new();
        internal ListerPawns listerPawns = new();
        internal DesignationManager designationManager = new();
        internal AreaManager areaManager = new();

        public T GetComponent<T>() where T : MapComponent => components.OfType<T>().FirstOrDefault();
    }

    public abstract class MapComponent : IExposable
    {
        public virtual void MapComponentTick()
        {
        }

        public virtual void ExposeData()
        {
        }
    }

    public class Pawn
    {
        public int thingIDNumber;
        public ThingDef def;
        public Faction Faction { get; set; }
        public Pawn_PlayerSettings playerSettings = new();
        public Pawn_AgeTracker ageTracker = new();

        public RaceProperties RaceProps => def.race;
    }

    public class Pawn_PlayerSettings
    {
        public Area AreaRestriction;
    }

    public class Pawn_AgeTracker
    {
        public long AgeBiologicalTicks;
    }

    public class ListerPawns
    {
        // In spawn order.
        public List<Pawn> AllPawns = new();

        public IEnumerable<Pawn> PawnsInFaction(Faction faction) => AllPawns.Where(p => p.Faction == faction);
    }

    public class Area : ILoadReferenceable
    {
        internal int id;
        internal bool assignable;
        public string Label;
        public Texture2D ColorTexture;

        /// <summary>
        /// The mode is ignored: each area answers with the flag it was made with, while in the game
        /// the answer depends on the kind of area and the mode.
        /// </summary>
        public bool AssignableAsAllowed(AllowedAreaMode mode) => assignable;

        /// <summary>
        /// Empty here; in the game it makes the area show on the map for that frame.
        /// </summary>
        public void MarkForDraw()
        {
        }

        public string GetUniqueLoadID() => "Area_" + id;
    }

    public class AreaManager
    {
        public List<Area> AllAreas = new();

        internal Area Add(string label, bool assignable)
        {
            Area area = new() { id = AllAreas.Count, Label = label, assignable = assignable, ColorTexture = new Texture2D(label, 1, 1) };
            AllAreas.Add(area);
            return area;
        }
    }

    public class Designation
    {
        public Pawn target;
        public DesignationDef def;

        public Designation(Pawn target, DesignationDef def)
        {
            this.target = target;
            this.def = def;
        }
    }

    public class DesignationManager
    {
        internal List<Designation> allDesignations = new();

        public Designation DesignationOn(Pawn p, DesignationDef def) =>
            allDesignations.FirstOrDefault(d => d.target == p && d.def == def);

        public void RemoveAllDesignationsOn(Pawn p) => allDesignations.RemoveAll(d => d.target == p);

        public void AddDesignation(Designation d) => allDesignations.Add(d);
    }

    public struct AcceptanceReport
    {
        public bool Accepted;

        public static implicit operator AcceptanceReport(bool accepted) => new AcceptanceReport { Accepted = accepted };
    }
}
