// Stand-ins for Unity's built-in components and assets: they keep what the code sets and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs; Unity also calls Awake and OnEnable on a new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    /// <summary>An orthographic camera: orthographicSize world units from the screen's centre to its top edge.</summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float orthographicSize = 1f;
        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }
        /// <summary>
        /// The camera's rotation is ignored and the projection is always orthographic, while Unity
        /// uses the camera's rotation and projection settings.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(Screen.width / 2f + d.x * PixelsPerUnit, Screen.height / 2f + d.y * PixelsPerUnit, d.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }
    }

    public sealed class AnimationState
    {
        public float normalizedTime;
        public float speed = 1f;
    }

    /// <summary>Plays clips by name for clipLength seconds of game time.</summary>
    public class Animation : Behaviour
    {
        public float clipLength = 1f;
        public string lastPlayed;
        float playingUntil = -1f;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationState this[string clip]
        {
            get { AnimationState s; if (!states.TryGetValue(clip, out s)) states[clip] = s = new AnimationState(); return s; }
        }
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public bool Play() { return Play("default"); }
        /// <summary>
        /// This always returns true, even for a clip name never added; Unity returns false when the
        /// clip cannot be played.
        /// </summary>
        public bool Play(string clip) { lastPlayed = clip; playingUntil = Time.time + clipLength; return true; }
        public void CrossFade(string clip) { Play(clip); }
        public void Stop() { playingUntil = -1f; }
        public void Sample() { }
        public void Rewind() { foreach (AnimationState s in states.Values) s.normalizedTime = 0f; }
    }

    public class Animator : Behaviour
    {
        public string currentState;
        public float normalizedTime;
        public void Play(string state) { Play(state, -1, 0f); }
        public void Play(string state, int layer, float normalizedTime) { currentState = state; this.normalizedTime = normalizedTime; }
        /// <summary>
        /// The duration is ignored, so the state switches at once with no blend.
        /// </summary>
        public void CrossFade(string state, float duration, int layer, float normalizedTime) { Play(state, layer, normalizedTime); }
    }

    public class Renderer : Component { public bool enabled = true; public Material material; }
    public class MeshRenderer : Renderer { }
    public sealed class TextMesh : Component { public string text; }
    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic;
        public float mass = 1f;
        /// <summary>
        /// ForceMode.Force ignores mass here and acts like Acceleration, whereas Unity divides by
        /// mass; velocity also changes at once rather than at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime; }
    }

    public class Collision
    {
        public GameObject gameObject { get; private set; }
        public Collision(GameObject other) { gameObject = other; }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.enableEmission; } set { system.enableEmission = value; } }
        }
        public bool enableEmission = true;
        public Color startColor = Color.white;
        public float duration = 1f;
        public bool isPlaying, isPaused;
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        public void Play() { isPlaying = true; isPaused = false; }
        /// <summary>
        /// isPlaying stays true while paused, whereas Unity reports false for a paused system.
        /// </summary>
        public void Pause() { isPaused = true; }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string property, Texture texture) { textures[property] = texture; }
    }

    public class Texture : Object { public int width, height; }
    public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }
    /// <summary>Keeps the image's file bytes; nothing is decoded.</summary>
    public sealed class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// width and height keep their constructed values, while Unity resizes the texture to the
        /// loaded image.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes ?? new byte[0]; return data.Length > 0; }
        public byte[] EncodeToPNG() { return data; }
    }

    public sealed class AnimationClip : Object { }
    public sealed class AudioSource : Behaviour { }
    public sealed class AudioListener : Behaviour { public static float volume = 1f; }

    /// <summary>Reads local files only (a path or a file:// address).</summary>
    public sealed class WWW
    {
        public readonly string url;
        public readonly byte[] bytes;
        public readonly string error;
        /// <summary>
        /// The file is read synchronously in the constructor, so isDone is already true; Unity's
        /// WWW fetches in the background.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
        }
        public bool isDone { get { return true; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public sealed class GUIStyleState { public Color textColor = Color.black; }
    public sealed class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>OnGUI drawing: each label drawn in the current frame is kept for the host to read.</summary>
    public class GUI
    {
        public struct Drawing { public Rect rect; public string text; public GUIStyle style; }
        public static readonly List<Drawing> Drawn = new List<Drawing>();
        public static void Label(Rect position, string text, GUIStyle style) { Drawn.Add(new Drawing { rect = position, text = text, style = style }); }
    }

    /// <summary>The phone's Java side is not here: calls are logged, static fields read as their default.</summary>
    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }
        public FieldType GetStatic<FieldType>(string fieldName) { Debug.Log("AndroidJava " + className + "." + fieldName); return default(FieldType); }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJava " + className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
    }
}
