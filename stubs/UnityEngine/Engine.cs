// The engine stand-in's own entry (not a Unity API): the scene's objects, Unity's message order,
// and the frame loop in fixed 1/30 s steps of game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static float fixedTime;
        internal static bool loading, inFrame;
        internal static int callDepth;
        internal static int? pendingScene;

        internal class PendingInvoke { public MonoBehaviour target; public string method; public float time; }

        /// <summary>Everything the game logged (Debug.Log and errors), oldest first.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions thrown by the game's messages and coroutines.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The scene's objects, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

        /// <summary>Clears the scene, time, input and the loaded PlayerPrefs (read again from persistentDataPath), and seeds Random.</summary>
        public static void Reset()
        {
            ClearScene();
            pendingScene = null; inFrame = false; callDepth = 0;
            Time.time = Time.realtimeSinceStartup = 0; Time.timeScale = 1; Time.frameCount = 0; fixedTime = 0;
            Log.Clear(); Errors.Clear(); GUI.Drawn.Clear();
            Input.Reset();
            PlayerPrefs.Unload();
            Application.ResetQuit();
            Random.InitState(0);
        }

        internal static void ClearScene()
        {
            foreach (GameObject o in objects.ToArray())
                if (o.transform.parentTransform == null) DestroyNow(o);
            objects.Clear(); behaviours.Clear(); invokes.Clear(); toDestroy.Clear();
        }

        /// <summary>Plays the game for the given seconds of unscaled time, a frame each 1/30 s.</summary>
        public static void Step(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>
        /// Unlike Unity, where deltaTime follows the real time each frame took, every frame here
        /// advances by exactly FrameTime scaled by timeScale.
        /// </summary>
        public static void Frame()
        {
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            Time.frameCount++;
            Input.BeginFrame();
            inFrame = true;

            foreach (MonoBehaviour b in Snapshot())
                if (b.running && !b.started) { b.started = true; Message(b, "Start", null); }

            float scaled = Time.deltaTime;
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Resume("fixed");
            }
            Time.deltaTime = scaled;

            Broadcast("Update");
            foreach (PendingInvoke inv in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (inv.target != null && inv.target.running) Invoke(inv.target, inv.method, null);
            }
            Resume("update");
            Broadcast("LateUpdate");
            GUI.Drawn.Clear();
            // OnGUI runs once per frame here, while Unity calls it several times per frame, once
            // for each GUI event.
            Broadcast("OnGUI");
            Resume("end");

            foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            inFrame = false;
            if (pendingScene.HasValue) { int scene = pendingScene.Value; pendingScene = null; SceneManagement.SceneManager.LoadScene(scene); }
        }

        static MonoBehaviour[] Snapshot() { return behaviours.ToArray(); }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Snapshot())
                if (b.running && b.started) Message(b, message, null);
        }

        static void Resume(string phase)
        {
            foreach (MonoBehaviour b in Snapshot())
                foreach (Coroutine c in b.coroutines.ToArray())
                    if (!c.done && c.Ready(phase)) c.Advance();
        }

        /// <summary>Raises a host event (OnApplicationPause, OnApplicationQuit, ...) on every active behaviour.</summary>
        public static void RaiseEvent(string message, object value)
        {
            foreach (MonoBehaviour b in Snapshot())
                if (b.running) CallMessage(b, message, value);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Skip(1).All(a => a.IsOptional) && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls the named method; a method that returns IEnumerator gives it back unstarted.</summary>
        internal static object Invoke(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) { Debug.LogError("Method " + name + " not found on " + b.GetType().Name); return null; }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : ps.Select((p, i) => i == 0 && (value != null || !p.IsOptional) ? ConvertArg(value, p.ParameterType) : p.DefaultValue).ToArray();
            callDepth++;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            finally { callDepth--; }
        }

        static object ConvertArg(object value, Type type)
        {
            if (value is string && type != typeof(string) && type != typeof(object))
                return type.IsEnum ? Enum.Parse(type, (string)value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>A Unity message: called if the behaviour has it; IEnumerator results run as coroutines.</summary>
        internal static bool CallMessage(MonoBehaviour b, string name, object value)
        {
            if (FindMethod(b.GetType(), name) == null) return false;
            Message(b, name, value);
            return true;
        }

        static void Message(MonoBehaviour b, string name, object value)
        {
            if (FindMethod(b.GetType(), name) == null || b.destroyed) return;
            object r = Invoke(b, name, value);
            if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
        }

        internal static void Register(MonoBehaviour b) { behaviours.Add(b); }

        internal static void RefreshTree(GameObject g)
        {
            if (loading || !g.inScene) return;
            foreach (Component c in g.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in g.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (c is MonoBehaviour) RefreshBehaviour((MonoBehaviour)c);
        }

        /// <summary>Awake once on first activation, then OnEnable/OnDisable as the behaviour starts or stops running.</summary>
        internal static void RefreshBehaviour(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || loading || b.destroyed || !b.gameObject.inScene) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken) { b.awoken = true; Message(b, "Awake", null); }
            bool shouldRun = active && b.enabled && !b.destroyed;
            if (shouldRun && !b.running) { b.running = true; Message(b, "OnEnable", null); }
            else if (!shouldRun && b.running)
            {
                b.running = false;
                Message(b, "OnDisable", null);
                if (!active) b.StopAllCoroutines();
            }
        }

        internal static void Activate(IEnumerable<GameObject> list)
        {
            foreach (GameObject g in list.ToArray())
                if (g.transform.parentTransform == null) RefreshTree(g);
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            GameObject g = o as GameObject;
            if (g == null)
            {
                Component c = (Component)o;
                if (c is MonoBehaviour) { MonoBehaviour b = (MonoBehaviour)c; if (b.running) { b.running = false; Message(b, "OnDisable", null); } Message(b, "OnDestroy", null); b.StopAllCoroutines(); behaviours.Remove(b); }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
            if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
            g.transform.destroyed = true;
            g.destroyed = true;
            objects.Remove(g);
        }

        /// <summary>A blank placeholder: a scene object that adds a blank component when asked for one.</summary>
        public static GameObject Placeholder(string name)
        {
            GameObject g = new GameObject(name, true);
            g.placeholder = true;
            return g;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        /// <summary>Object.Instantiate: a copy of the object's hierarchy with its components and their serialized field values.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    foreach (FieldInfo f in SceneLoader.SerializedFields(pair.Key.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            copy.name = source.name + "(Clone)";
            loading = wasLoading;
            RefreshTree(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name, true);
            g.tag = source.tag;
            g.SetActive(source.activeSelf);
            map[source] = g;
            Transform t = g.transform, st = source.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component n = g.AddComponent(c.GetType());
                    if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                    map[c] = n;
                }
            foreach (Transform child in st.children) CopyTree(child.gameObject, t, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Array a = value as Array;
            if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
                return n;
            }
            return value;
        }
    }
}
