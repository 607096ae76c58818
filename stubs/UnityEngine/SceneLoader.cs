// Stand-in for Unity's scene loading and JsonUtility: the main scene is built from a JSON data file
// (Data/Scene0.json beside the program) that lists the scene's objects, their components and inspector values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Clears the scene and builds scene 0 from its data file; from inside a frame, at its end.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // Outside a frame this builds the scene at once, before LoadScene returns, whereas
            // Unity's LoadScene always completes the load in the next frame; only a call made
            // during a frame or from inside a script call is deferred here.
            if (Engine.inFrame || Engine.callDepth > 0) Engine.pendingScene = sceneBuildIndex;
            else SceneLoader.Load(Path.Combine(AppContext.BaseDirectory, "Data", "Scene" + sceneBuildIndex + ".json"));
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Unity's FromJsonOverwrite leaves every field the JSON omits as it was, but here Fill
            // also gives a null array, list or serializable-class field that the JSON omits a new
            // empty value. It also reads a number as a count of blank elements and a string as the
            // name of a scene object, which Unity's JsonUtility does not.
            using (JsonDocument doc = JsonDocument.Parse(json))
                new SceneLoader(false).Fill(objectToOverwrite, doc.RootElement, 0);
        }
    }

    public class SceneLoader
    {
        readonly bool scene;
        readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal SceneLoader(bool scene) { this.scene = scene; }

        /// <summary>A blank component added to a placeholder on demand: its own references are placeholders too.</summary>
        internal static void FillBlank(Component c) { new SceneLoader(true).Fill(c, default(JsonElement), 1); }

        /// <summary>Builds the scene: every object and its components, then their fields, then activation in file order.</summary>
        public static void Load(string path)
        {
            Engine.ClearScene();
            SceneLoader loader = new SceneLoader(true);
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                Engine.loading = true;
                List<KeyValuePair<Component, JsonElement>> filled = new List<KeyValuePair<Component, JsonElement>>();
                JsonElement list;
                if (doc.RootElement.TryGetProperty("prefabs", out list))
                    foreach (JsonElement o in list.EnumerateArray()) loader.Create(o, null, false, filled);
                foreach (JsonElement o in doc.RootElement.GetProperty("objects").EnumerateArray()) loader.Create(o, null, true, filled);
                foreach (KeyValuePair<Component, JsonElement> pair in filled) loader.Fill(pair.Key, pair.Value, 0);
                Engine.loading = false;
            }
            Engine.Activate(Engine.objects);
        }

        void Create(JsonElement o, Transform parent, bool inScene, List<KeyValuePair<Component, JsonElement>> filled)
        {
            JsonElement v;
            GameObject g = new GameObject(o.GetProperty("name").GetString(), inScene);
            string path = parent == null ? g.name : PathOf(parent) + "/" + g.name;
            if (!named.ContainsKey(g.name)) named[g.name] = g;
            named[path] = g;
            if (o.TryGetProperty("active", out v)) g.SetActive(v.GetBoolean());
            if (o.TryGetProperty("tag", out v)) g.tag = v.GetString();
            Transform t = g.transform;
            if (parent != null) t.SetParent(parent, false);
            if (o.TryGetProperty("position", out v)) t.localPosition = (Vector3)Convert(v, typeof(Vector3), "", 0);
            if (o.TryGetProperty("rotation", out v)) t.localEulerAngles = (Vector3)Convert(v, typeof(Vector3), "", 0);
            if (o.TryGetProperty("scale", out v)) t.localScale = (Vector3)Convert(v, typeof(Vector3), "", 0);
            if (o.TryGetProperty("components", out v))
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string typeName = c.GetProperty("$type").GetString();
                    Type type = FindType(typeName);
                    if (type == null) throw new InvalidOperationException("Scene data: unknown component type " + typeName);
                    Component comp = g.GetComponent(type) is Transform ? g.transform : g.AddComponent(type);
                    if (comp is Behaviour && c.TryGetProperty("$enabled", out v)) ((Behaviour)comp).enabled = v.GetBoolean();
                    filled.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            if (o.TryGetProperty("children", out v))
                foreach (JsonElement c in v.EnumerateArray()) Create(c, t, inScene, filled);
        }

        static string PathOf(Transform t) { return t.parentTransform == null ? t.name : PathOf(t.parentTransform) + "/" + t.name; }

        public static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            // Like Unity's player loading the scripts' assembly, the game's assembly ("Game") is loaded by name.
            try { Assembly.Load("Game"); } catch (IOException) { }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) break;
            }
            return types[name] = t;
        }

        /// <summary>Public fields and [SerializeField] ones, as Unity's inspector and serializer see them.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        fields.Add(f);
            for (Type t = type; t != null && t.Assembly == typeof(Object).Assembly && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) fields.Add(f);
            return fields;
        }

        /// <summary>Sets the fields that the JSON gives; in the scene, left-out references become blank placeholders.</summary>
        internal void Fill(object target, JsonElement json, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement v;
                if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(f.Name, out v))
                    f.SetValue(target, Convert(v, f.FieldType, f.Name, depth));
                else if (f.GetValue(target) == null && (scene || !typeof(Object).IsAssignableFrom(f.FieldType)))
                    f.SetValue(target, Blank(f.FieldType, f.Name, depth));
            }
        }

        /// <summary>What Unity holds for a field that the data leaves out: a placeholder, an empty array or list, a new serializable object.</summary>
        object Blank(Type type, string name, int depth)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type)) return depth < 2 ? Placeholder(type, name, depth) : null;
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && depth < 4)
            {
                object o = Activator.CreateInstance(type, true);
                Fill(o, default(JsonElement), depth + 1);
                return o;
            }
            return null;
        }

        object Placeholder(Type type, string name, int depth)
        {
            if (type.IsAbstract && type != typeof(Object)) return null;
            if (type == typeof(GameObject) || type == typeof(Object)) return Engine.Placeholder(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = Engine.Placeholder(name);
                Component c = g.GetComponent(type) ?? g.AddComponent(type);
                if (!(c is Transform)) Fill(c, default(JsonElement), depth + 1);
                return c;
            }
            Object asset = type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        object Convert(JsonElement v, Type type, string name, int depth)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? (object)v.GetBoolean() : v.GetDouble(), type);
            if (v.ValueKind == JsonValueKind.Array && (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color) || type == typeof(Rect)))
            {
                float[] n = v.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
                return new Rect(n[0], n[1], n[2], n[3]);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // A number stands for that many blank elements: placeholders, or new serializable objects.
                IEnumerable<JsonElement> list = v.ValueKind == JsonValueKind.Number
                    ? Enumerable.Repeat(JsonDocument.Parse("{}").RootElement, v.GetInt32()) : v.EnumerateArray();
                object[] items = list.Select((e, i) => Convert(e, element, name + i, depth)).ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v.ValueKind == JsonValueKind.String) return Reference(v.GetString(), type);
                JsonElement n;
                string blankName = v.TryGetProperty("name", out n) ? n.GetString() : name;
                object o = Placeholder(type, blankName, depth);
                if (o != null && !(o is Component) && !(o is GameObject)) Fill(o, v, depth + 1);
                return o;
            }
            object value = Activator.CreateInstance(type, true);
            Fill(value, v, depth + 1);
            return value;
        }

        /// <summary>A scene object by name or path, as the field's type: the object, or its component of that type.</summary>
        object Reference(string path, Type type)
        {
            GameObject g;
            if (!named.TryGetValue(path, out g)) g = Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == path);
            if (g == null) throw new InvalidOperationException("Scene data: no object named " + path);
            if (type == typeof(GameObject) || type == typeof(Object)) return g;
            Component c = g.GetComponent(type);
            if (c == null) throw new InvalidOperationException("Scene data: " + path + " has no " + type.Name);
            return c;
        }
    }
}
