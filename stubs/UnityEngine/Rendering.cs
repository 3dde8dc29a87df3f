// Stand-in for Unity's animation, audio, rendering and IMGUI types. Nothing is drawn or played:
// they hold their data (Animator keeps its parameters and the current state, which a trigger, Play or a
// bool with a transition set sets; AudioSource.Play sets isPlaying, GUI.Box records its text).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models, without rendering or playing anything, the Unity classes a game uses for animation,
    /// sound, visuals and IMGUI; values set on them are only stored and read back, so a test can
    /// check their state instead of any output.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) { return m_Name == name; }
        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        /// <summary>Stand-in only: the state that the host, Play or the last trigger set.</summary>
        public string currentState { get; set; } = "Idle";
        /// <summary>Stand-in only: the controller's transitions, a bool parameter set true to the state it enters.</summary>
        public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                lock (s_Names) s_Names[h] = name;
                return h;
            }
        }

        static string Name(int id)
        {
            string n;
            lock (s_Names) return s_Names.TryGetValue(id, out n) ? n : id.ToString();
        }

        T Get<T>(string name)
        {
            object v;
            return m_Params.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        /// <summary>
        /// Only this string overload follows a transition; SetBool with a hash id stores the value
        /// but never changes currentState, unlike Unity, where both overloads act the same.
        /// </summary>
        public void SetBool(string name, bool value) { m_Params[name] = value; string s; if (value && transitions.TryGetValue(name, out s)) currentState = s; }
        public void SetBool(int id, bool value) { m_Params[Name(id)] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public bool GetBool(int id) { return Get<bool>(Name(id)); }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public void SetFloat(int id, float value) { m_Params[Name(id)] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { m_Params[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        public void SetTrigger(string name) { m_Params[name] = true; currentState = name; }
        public void SetTrigger(int id) { SetTrigger(Name(id)); }
        public void ResetTrigger(string name) { m_Params.Remove(name); }
        public void Play(string stateName) { currentState = stateName; }
        public void Play(string stateName, int layer) { currentState = stateName; }
        public void CrossFade(string stateName, float t) { currentState = stateName; }
        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex) { float w; return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : layerIndex == 0 ? 1f : 0f; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = currentState }; }
    }

    public class Animation : Behaviour
    {
        public bool Play() { return true; }
        public bool Play(string name) { return true; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, even after the clip would have ended, unlike
        /// Unity, where it turns false when a clip that does not loop runs out.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void PlayOneShot(AudioClip c) { isPlaying = true; }
        public void PlayOneShot(AudioClip c, float volumeScale) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D s_White;
        internal byte[] m_Data;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D() : this(2, 2) { }

        public static Texture2D whiteTexture { get { return s_White ?? (s_White = new Texture2D(4, 4) { name = "white" }); } }
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { }
        public void SetPixels(Color[] colors) { }
        /// <summary>
        /// Always returns white, whatever SetPixel or SetPixels were given, unlike Unity, which
        /// returns the stored pixel.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.white; }
    }

    public static class ImageConversion
    {
        /// <summary>Keeps the bytes; reads the size from a PNG header.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (tex == null || data == null || data.Length < 24) return false;
            bool png = data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            bool jpg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg) return false;
            tex.m_Data = data;
            // Only a PNG updates width and height; a JPEG keeps the texture's old size, unlike
            // Unity, which resizes the texture to the loaded image.
            if (png)
            {
                tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) { return LoadImage(tex, data); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture != null ? texture.name : "" }; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, unlike Unity, which returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { if (source != null) { mainTexture = source.mainTexture; color = source.color; name = source.name; shader = source.shader; } }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        /// <summary>
        /// Only _Color here and _MainTex in SetTexture are kept, and SetFloat ignores its value,
        /// unlike Unity, which stores any named shader property.
        /// </summary>
        public void SetColor(string name, Color c) { if (name == "_Color") color = c; }
        public void SetFloat(string name, float v) { }
        public void SetTexture(string name, Texture t) { if (name == "_MainTex") mainTexture = t; }
        public void SetTextureOffset(string name, Vector2 o) { mainTextureOffset = o; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = { new Material { name = "Default-Material" } };
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Returns the same object as sharedMaterial, unlike Unity, where reading material gives
        /// the renderer its own copy.
        /// </summary>
        public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        /// <summary>
        /// Depends only on enabled and active state, unlike Unity, where it means that some camera
        /// sees the renderer.
        /// </summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { GameObject g = GameObject.FindWithTag("MainCamera"); return g != null ? g.GetComponent<Camera>() : null; } }
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { alignment = other.alignment; font = other.font; fontSize = other.fontSize; normal = other.normal; } }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    /// <summary>Immediate-mode GUI: draws nothing; the texts of the last frame's calls are kept for the host's `show`.</summary>
    public static class GUI
    {
        public static GUISkin skin { get; set; }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }

        /// <summary>Stand-in only: the texts that OnGUI drew since the last Reset (newest last, capped).</summary>
        public static readonly List<string> Drawn = new List<string>();

        static void Record(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            lock (Drawn)
            {
                Drawn.Add(text);
                if (Drawn.Count > 500) Drawn.RemoveRange(0, Drawn.Count - 500);
            }
        }

        static GUI() { Engine.AddResetHook(() => { lock (Drawn) Drawn.Clear(); skin = null; }); }

        public static void Box(Rect position, string text) { Record(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Box(Rect position, Texture image) { }
        public static void Box(Rect position, Texture image, GUIStyle style) { }
        public static void Label(Rect position, string text) { Record(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record(text); }
        public static void Label(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Always false, because no click is ever seen, unlike Unity, which returns true on the
        /// frame of a click.
        /// </summary>
        public static bool Button(Rect position, string text) { Record(text); return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { Record(text); return false; }
    }
}
