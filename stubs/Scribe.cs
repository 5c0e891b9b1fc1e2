// Stand-in for the game's API (saving, namespace Verse): ExposeData writes and reads plain XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Verse
{
    public enum LookMode
    {
        Deep,
        DefReference
    }

    public static class Scribe
    {
        internal static bool loading;
        internal static XmlElement node;

        internal static XmlElement Child(string label) => loading ? node[label] : Append(node, label);

        internal static XmlElement Append(XmlElement parent, string label) =>
            (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(label));

        // Runs ExposeData of the given object with the given element as the current node.
        internal static void Expose(IExposable obj, XmlElement element)
        {
            XmlElement parent = node;
            node = element;
            obj.ExposeData();
            node = parent;
        }

        // Writes the map's components, each element naming its class.
        internal static void SaveComponents(Map map, string file)
        {
            XmlDocument doc = new();
            XmlElement list = (XmlElement)doc.AppendChild(doc.CreateElement("components"));
            loading = false;
            foreach (MapComponent c in map.components)
            {
                XmlElement li = Append(list, "li");
                li.SetAttribute("Class", c.GetType().FullName);
                Expose(c, li);
            }
            doc.Save(file);
        }

        // Rebuilds the map's components from their class names.
        internal static void LoadComponents(Map map, string file)
        {
            XmlDocument doc = new();
            doc.Load(file);
            List<MapComponent> components = new();
            loading = true;
            try
            {
                foreach (XmlElement li in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    Type type = GenTypes.GetTypeInAnyAssembly(li.GetAttribute("Class")) ?? throw new FormatException("no class " + li.GetAttribute("Class"));
                    MapComponent c = (MapComponent)Activator.CreateInstance(type);
                    Expose(c, li);
                    components.Add(c);
                }
            }
            finally
            {
                loading = false;
            }
            map.components = components;
        }
    }

    public static class Scribe_Values
    {
        // A missing value loads as the given default.
        public static void LookValue<T>(ref T value, string label, T defaultValue = default)
        {
            XmlElement e = Scribe.Child(label);
            if (!Scribe.loading)
            {
                e.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else
            {
                value = e == null ? defaultValue : (T)Convert.ChangeType(e.InnerText, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    public static class Scribe_References
    {
        // Saves the load id; loads the area with that id on the current map.
        public static void LookReference<T>(ref T refee, string label) where T : class, ILoadReferenceable
        {
            if (!Scribe.loading)
            {
                if (refee != null)
                {
                    Scribe.Child(label).InnerText = refee.GetUniqueLoadID();
                }
                return;
            }
            // Only areas of the current map resolve here, looked up as soon as the node is read;
            // the game resolves any referenceable object in a pass after loading.
            string id = Scribe.Child(label)?.InnerText;
            refee = Find.AreaManager.AllAreas.FirstOrDefault(a => a.GetUniqueLoadID() == id) as T;
        }
    }

    public static class Scribe_Collections
    {
        public static void LookDictionary<K, V>(ref Dictionary<K, V> dict, string label, LookMode keyMode, LookMode valueMode)
        {
            XmlElement list = Scribe.Child(label);
            if (!Scribe.loading)
            {
                foreach (KeyValuePair<K, V> kv in dict)
                {
                    XmlElement li = Scribe.Append(list, "li");
                    Write(li, "key", kv.Key, keyMode);
                    Write(li, "value", kv.Value, valueMode);
                }
                return;
            }
            dict = new Dictionary<K, V>();
            foreach (XmlElement li in list?.ChildNodes.OfType<XmlElement>() ?? [])
            {
                object key = Read(li["key"], typeof(K), keyMode);
                if (key != null)
                {
                    dict[(K)key] = (V)Read(li["value"], typeof(V), valueMode);
                }
            }
        }

        private static void Write(XmlElement li, string label, object value, LookMode mode)
        {
            XmlElement e = Scribe.Append(li, label);
            if (mode == LookMode.DefReference)
            {
                e.InnerText = ((Def)value).defName;
            }
            else
            {
                Scribe.Expose((IExposable)value, e);
            }
        }

        // A def resolves by its defName; a deep value is created and filled by its ExposeData.
        private static object Read(XmlElement e, Type type, LookMode mode)
        {
            if (mode == LookMode.DefReference)
            {
                return DefDatabase.Named(type, e.InnerText);
            }
            // A deep value is always created as the declared type, and Write stores no class name;
            // the game writes a Class attribute and reads it back, so a subclass survives a save.
            IExposable obj = (IExposable)Activator.CreateInstance(type);
            Scribe.Expose(obj, e);
            return obj;
        }
    }
}
