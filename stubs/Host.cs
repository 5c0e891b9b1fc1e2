// Stand-in for the game itself: a console host that loads mod folders, starts a game with one map and
// plays the game's part from typed commands, one a line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using RimWorld;
using UnityEngine;
using Verse;

namespace Stubs
{
    public class Host
    {
        private int nextPawnId = 1;

        public static void Main(string[] args)
        {
            Host host = new(args.Length > 0 ? args : ["."]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(host.Run(line));
            }
        }

        // Loads the game itself, then each mod folder in order, and starts a new game.
        public Host(params string[] modFolders)
        {
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            DefDatabase.all.Clear();
            GenText.keyed.Clear();
            LoadedModManager.LoadedMods.Clear();
            ModContent game = new() { name = "Game" };
            game.defs.Add(new MainTabDef { defName = "Animals", label = "animals", windowClass = typeof(MainTabWindow_Animals) });
            AddMod(game);
            foreach (string folder in modFolders)
            {
                LoadMod(folder);
            }
            Find.Map = new Map();
            Find.WindowStack = new WindowStack();
            Find.AreaManager.Add("Home", true);
            Find.AreaManager.Add("Roof", false);
        }

        private static void AddMod(ModContent mod)
        {
            LoadedModManager.LoadedMods.Add(mod);
            mod.defs.ForEach(DefDatabase.Add);
        }

        private static void LoadMod(string folder)
        {
            XmlDocument about = Xml(Path.Combine(folder, "About", "About.xml"));
            ModContent mod = new() { name = about.DocumentElement["name"]?.InnerText };
            foreach (string file in Files(folder, "Assemblies", "*.dll"))
            {
                string name = AssemblyName.GetAssemblyName(file).Name;
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == name))
                {
                    Assembly.LoadFrom(file);
                }
            }
            foreach (string file in Files(folder, "Defs", "*.xml"))
            {
                foreach (XmlElement e in Xml(file).DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    mod.defs.Add(ReadDef(e));
                }
            }
            foreach (string file in Files(folder, Path.Combine("Languages", "English", "Keyed"), "*.xml"))
            {
                foreach (XmlElement e in Xml(file).DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    GenText.keyed[e.Name] = e.InnerText;
                }
            }
            AddMod(mod);
            Console.WriteLine("loaded mod " + mod.name);
        }

        private static string[] Files(string folder, string sub, string pattern)
        {
            string dir = Path.Combine(folder, sub);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, pattern, SearchOption.AllDirectories).Order().ToArray() : [];
        }

        private static XmlDocument Xml(string file)
        {
            XmlDocument doc = new();
            doc.Load(file);
            return doc;
        }

        // A def element names its class; each child sets the field of that name.
        private static Def ReadDef(XmlElement e)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == e.Name && typeof(Def).IsAssignableFrom(t));
            Def def = (Def)Activator.CreateInstance(type);
            foreach (XmlElement f in e.ChildNodes.OfType<XmlElement>())
            {
                // A child element that names no field of the def class throws here and stops the
                // whole load, whereas the game logs an XML error for the unknown field and goes on
                // loading.
                FieldInfo field = type.GetField(f.Name) ?? throw new FormatException("no field " + f.Name);
                // Each field gets the element's text as a string, or a type looked up by that name
                // when the field is of type Type. The game's XML loader instead converts the text
                // to the field's own type, such as numbers, booleans, enums and lists, so in this
                // host a def field of any other type fails to set.
                field.SetValue(def, field.FieldType == typeof(Type) ? GenTypes.GetTypeInAnyAssembly(f.InnerText) : f.InnerText);
            }
            return def;
        }

        private static string Rest(string line) =>
            line.Trim().Split(' ', 2) is [_, string rest] ? rest.Trim() : throw new FormatException("missing argument");

        // Runs one command line and returns what it prints.
        public string Run(string line)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
            {
                return "";
            }
            try
            {
                return Command(a, line) ?? "";
            }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException or OverflowException or ArgumentException or IOException or XmlException)
            {
                return "error: " + e.Message + "\n";
            }
        }

        private string Command(string[] a, string line)
        {
            switch (a[0])
            {
                case "race":
                    bool humanlike = a.Length > 3 && a[3] == "humanlike";
                    if (a.Length > 3 && !humanlike)
                    {
                        throw new FormatException("race DEFNAME LABEL [humanlike]");
                    }
                    DefDatabase.Add(new ThingDef { defName = a[1], label = a[2], race = new RaceProperties { Animal = !humanlike, Humanlike = humanlike } });
                    return null;
                case "area":
                    Find.AreaManager.Add(Rest(line), true);
                    return null;
                case "pawn":
                    Pawn pawn = new()
                    {
                        thingIDNumber = nextPawnId,
                        def = DefDatabase<ThingDef>.GetNamed(a[1]),
                        Faction = a[2] == "colony" ? Faction.OfColony : a[2] == "wild" ? null : throw new FormatException("colony or wild"),
                    };
                    pawn.ageTracker.AgeBiologicalTicks = long.Parse(a[3]);
                    Find.ListerPawns.AllPawns.Add(pawn);
                    return "pawn " + nextPawnId++ + "\n";
                case "open":
                    MainTabDef tabDef = DefDatabase<MainTabDef>.GetNamed("Animals");
                    Window open = Find.WindowStack.windows.FirstOrDefault(w => w.GetType() == tabDef.windowClass);
                    if (open != null)
                    {
                        Find.WindowStack.TryRemove(open);
                    }
                    else
                    {
                        MainTabWindow tab = (MainTabWindow)Activator.CreateInstance(tabDef.windowClass);
                        tab.def = tabDef;
                        Find.WindowStack.Add(tab);
                    }
                    return null;
                case "draw":
                    return Frame.Draw();
                case "click":
                    Frame.mouse = new Vector2(float.Parse(a[1]), float.Parse(a[2]));
                    Frame.mouseDown = Frame.clickPending = true;
                    try
                    {
                        Frame.Draw();
                    }
                    finally
                    {
                        Frame.mouseDown = Frame.clickPending = false;
                    }
                    return null;
                case "type":
                    string[] t = line.Trim().Split(' ', 4);
                    Frame.typeAt = new Vector2(float.Parse(t[1]), float.Parse(t[2]));
                    Frame.typed = t.Length > 3 ? t[3] : "";
                    try
                    {
                        Frame.Draw();
                    }
                    finally
                    {
                        Frame.typed = null;
                    }
                    return null;
                case "esc":
                    Window top = Find.WindowStack.windows.LastOrDefault();
                    if (top != null && top.closeOnEscapeKey)
                    {
                        Find.WindowStack.TryRemove(top);
                    }
                    return null;
                case "tick":
                    for (int i = int.Parse(a[1]); i > 0; i--)
                    {
                        Find.Map.components.ToList().ForEach(c => c.MapComponentTick());
                    }
                    return null;
                case "pawns":
                    return string.Concat(Find.ListerPawns.AllPawns.Select(p => $"{p.thingIDNumber} {p.def.defName} " +
                        $"{(p.Faction == null ? "wild" : "colony")} {p.ageTracker.AgeBiologicalTicks} " +
                        $"{AreaUtility.AreaAllowedLabel_Area(p.playerSettings.AreaRestriction)} " +
                        $"{string.Join(",", Find.DesignationManager.allDesignations.Where(d => d.target == p).Select(d => d.def.defName).DefaultIfEmpty("-"))}\n"));
                case "save":
                    Scribe.SaveComponents(Find.Map, Rest(line));
                    return null;
                case "load":
                    Scribe.LoadComponents(Find.Map, Rest(line));
                    return null;
                default:
                    return "error: unknown command " + a[0] + "\n";
            }
        }
    }
}
