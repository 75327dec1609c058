// Stand-in for the Unity engine (Unity is not available here): the assets under Resources/.
// An asset is a JSON file <root>/Resources/<path>.json (StandIn.root). A data asset
// (ScriptableObject) is made with CreateInstance and filled with Newtonsoft.Json, with the C# field
// names as keys. A GameObject prefab is a JSON file of this form (every key may be left out):
//   { "name": "Sector01", "layer": "FloorCol" (or a number), "tag": "turnUV", "active": true,
//     "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z] (local),
//     "components": [ { "type": "BoxCollider", "size": { "x": 20, "y": 1, "z": 20 } }, ... ],
//     "children": [ { ...the same form... } ] }
// A component's "type" is a class of the game (no namespace) or of UnityEngine; its other keys fill
// its fields as for data assets. "@type": "ClassName" at the top of a file names the asset's class
// where the loading code does not (Resources.Load(path) without a type; without "@type" such a file
// is a prefab). In any asset, a field that holds an engine object (asset, prefab, texture, ...) is
// given as "@Path/Of/Asset" and gets that asset (a component field gets that component of the
// prefab); in a prefab, "@Path/Of/Prefab/child" is that child of it. The same path gives the same
// instance every time. Art that has no JSON file
// (Texture2D, AudioClip, Material, Shader, models, ...) is a blank placeholder named after its path;
// for Resources.Load(path) without a type an empty file <path>.png (.jpg, .tga, .psd) or .wav (.ogg,
// .mp3) or .mat marks a texture, a sound or a material, anything else is a blank GameObject. A data
// asset that isn't there is null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void Clear()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            string key = path.Replace('\\', '/').Trim('/');
            if (cache.TryGetValue(key, out o))
                return systemTypeInstance.IsInstanceOfType(o) ? o : Placeholder(key, systemTypeInstance);
            string file = Find(key + ".json");
            if (file == null) return (systemTypeInstance == typeof(GameObject) ? InPrefab(key) : null) ?? Placeholder(key, systemTypeInstance);

            JObject json = JObject.Parse(File.ReadAllText(file));
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            JToken named = json["@type"];
            if (named != null) type = TypeByName((string)named);
            if (type == null || !systemTypeInstance.IsAssignableFrom(type)) return null;

            string name = key.Substring(key.LastIndexOf('/') + 1);
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name, true);
                cache[key] = go;
                FillGameObject(go, json);
                return go;
            }
            o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : New(type);
            o.name = name;
            cache[key] = o;
            json.Remove("@type");
            Populate(json, o);
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string key = path.Replace('\\', '/').Trim('/');
            string dir = Find(key);
            if (dir == null || !Directory.Exists(dir)) return list.ToArray();
            string[] files = Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - ".json".Length);
                T t = Load(key.Length > 0 ? key + "/" + rel : rel, typeof(T)) as T;
                if (t != null) list.Add(t);
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.progress = 1f;
            op.isDone = true;
            return op;
        }

        // ---------------- files ----------------
        // Unity's asset paths ignore case; the file is looked up the same way.
        static string Find(string rel)
        {
            string at = Path.Combine(StandIn.root, "Resources");
            if (rel.Length == 0) return at;
            foreach (string part in rel.Split('/'))
            {
                string exact = Path.Combine(at, part);
                if (File.Exists(exact) || Directory.Exists(exact)) { at = exact; continue; }
                if (!Directory.Exists(at)) return null;
                string found = null;
                foreach (string entry in Directory.EnumerateFileSystemEntries(at))
                    if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase)) { found = entry; break; }
                if (found == null) return null;
                at = found;
            }
            return at;
        }

        // "<prefab path>/<child>/...": an object of a prefab that is loaded (or being loaded), as the
        // prefab's own fields refer to it; a child is built before the children that follow it.
        static GameObject InPrefab(string key)
        {
            Object o;
            for (int cut = key.LastIndexOf('/'); cut > 0; cut = key.LastIndexOf('/', cut - 1))
                if (cache.TryGetValue(key.Substring(0, cut), out o) && o is GameObject)
                {
                    Transform t = ((GameObject)o).transform.Find(key.Substring(cut + 1));
                    return t == null ? null : t.gameObject;
                }
            return null;
        }

        static Object Placeholder(string key, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            if (type == typeof(Object))
            {
                type = typeof(GameObject);
                foreach (string ext in new[] { ".png", ".jpg", ".tga", ".psd" })
                    if (Find(key + ext) != null) type = typeof(Texture2D);
                foreach (string ext in new[] { ".wav", ".ogg", ".mp3" })
                    if (Find(key + ext) != null) type = typeof(AudioClip);
                if (Find(key + ".mat") != null) type = typeof(Material);
            }
            string cacheKey = key + "|" + type.Name;
            Object o;
            if (cache.TryGetValue(cacheKey, out o)) return o;
            if (type == typeof(GameObject)) o = new GameObject(key, true);
            else if (type == typeof(Texture2D)) o = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            else o = New(type);
            o.name = key;
            cache[cacheKey] = o;
            return o;
        }

        static Object New(Type type)
        {
            return (Object)Activator.CreateInstance(type, true);
        }

        // ---------------- types ----------------
        // A class of the game (no namespace) or of UnityEngine, by its name.
        internal static Type TypeByName(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly a in assemblies.ToArray())
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                    try { assemblies.Add(Assembly.Load(r)); } catch (Exception) { }
            foreach (string full in new[] { name, "UnityEngine." + name })
            {
                foreach (Assembly a in assemblies)
                {
                    t = a.GetType(full);
                    if (t != null) break;
                }
                if (t != null) break;
            }
            types[name] = t;
            return t;
        }

        // ---------------- filling ----------------
        static JsonSerializer serializer;

        static JsonSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    JsonSerializerSettings s = new JsonSerializerSettings();
                    s.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    s.Converters.Add(new AssetConverter());
                    serializer = JsonSerializer.Create(s);
                }
                return serializer;
            }
        }

        internal static void Populate(JObject json, object target)
        {
            using (JsonReader reader = json.CreateReader()) Serializer.Populate(reader, target);
        }

        static void FillGameObject(GameObject go, JObject json)
        {
            JToken v;
            if ((v = json["name"]) != null) go.name = (string)v;
            if ((v = json["tag"]) != null) go.tag = (string)v;
            if ((v = json["layer"]) != null) go.layer = v.Type == JTokenType.String ? LayerMask.NameToLayer((string)v) : (int)v;
            if ((v = json["active"]) != null) go.activeSelfFlag = (bool)v;
            if ((v = json["position"]) != null) go.transform.localPosition = Vec(v);
            if ((v = json["rotation"]) != null) { Vector3 e = Vec(v); go.transform.localRotation = Quaternion.Euler(e.x, e.y, e.z); }
            if ((v = json["scale"]) != null) go.transform.localScale = Vec(v);
            if ((v = json["components"]) != null)
                foreach (JObject c in v)
                {
                    Type type = TypeByName((string)c["type"]);
                    if (type == null) throw new InvalidDataException("Unknown component type " + c["type"] + " in prefab " + go.name);
                    Component comp = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    c.Remove("type");
                    Populate(c, comp);
                }
            if ((v = json["children"]) != null)
                foreach (JObject c in v)
                {
                    GameObject child = new GameObject("GameObject", true);
                    child.transform.parentTransform = go.transform;
                    go.transform.children.Add(child.transform);
                    FillGameObject(child, c);
                }
        }

        static Vector3 Vec(JToken v)
        {
            return new Vector3((float)v[0], (float)v[1], (float)v[2]);
        }

        // An engine object in a JSON file is the path of an asset: "@Data/Affix/Prefix/x".
        class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String)
                {
                    string path = ((string)reader.Value).TrimStart('@');
                    if (typeof(Component).IsAssignableFrom(objectType))
                    {
                        GameObject go = Load<GameObject>(path);
                        return go == null ? null : go.components.Find(objectType.IsInstanceOfType);
                    }
                    return Load(path, objectType);
                }
                JObject json = JObject.Load(reader);
                Object o = typeof(ScriptableObject).IsAssignableFrom(objectType) ? ScriptableObject.CreateInstance(objectType) : New(objectType);
                Populate(json, o);
                return o;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer s)
            {
                throw new NotSupportedException();
            }
        }
    }
}
