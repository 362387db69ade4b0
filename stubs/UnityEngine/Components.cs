// Stand-in for the Unity engine's rendering, animation, audio and camera components. Nothing is drawn
// or played: each holds the values the scripts set and read back (an AudioSource reports playing for
// its clip's length, an Animator remembers the state it was told to play).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => m_Material ??= new Material { name = "Default" }; set => m_Material = value; }
        public Material material { get => m_Material ??= new Material { name = "Default (Instance)" }; set => m_Material = value; }
        public Material[] materials { get => new[] { material }; set => m_Material = value != null && value.Length > 0 ? value[0] : null; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.one);
        MaterialPropertyBlock m_Block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties;
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block == null) return;
            foreach (var kv in GetProps(m_Block)) { if (kv.Value is float f) dest.SetFloat(kv.Key, f); else if (kv.Value is Color c) dest.SetColor(kv.Key, c); else if (kv.Value is Vector4 v) dest.SetVector(kv.Key, v); else if (kv.Value is Texture t) dest.SetTexture(kv.Key, t); }
        }
        static Dictionary<int, object> GetProps(MaterialPropertyBlock b)
        {
            var f = typeof(MaterialPropertyBlock).GetField("m_Values", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return new Dictionary<int, object>(((Material)f.GetValue(b)).m_Props);
        }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = sprite != null ? sprite.bounds.size : Vector3.one;
                return new Bounds(transform.position, Vector3.Scale(s, transform.lossyScale));
            }
        }
    }

    public class SpriteMask : Renderer { public Sprite sprite { get; set; } }
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 p) => m_Positions[index] = p;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] ps) { m_Positions = (Vector3[])ps.Clone(); }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public void Clear() { }
    }

    public static class SortingLayer
    {
        static readonly List<string> s_Names = new List<string> { "Default" };
        public static int NameToID(string name)
        {
            int i = s_Names.IndexOf(name);
            if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
            return i;
        }
        public static string IDToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "";
        public static int GetLayerValueFromID(int id) => id;
    }

    public struct LayerMask
    {
        // The layers the game names, at fixed numbers after the engine's built-in ones.
        static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Player", "Enemy", "ArrowPlayer", "ArrowEnemy", "HealEnemy", "IgnoreCollision", "HealPlayer" };
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static int NameToLayer(string layerName) => Array.IndexOf(s_Layers, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Layers.Length ? s_Layers[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic 2D camera: screen, viewport and world points convert through its size and position.</summary>
    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current => main;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public float aspect { get => (float)Screen.width / Screen.height; set { } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * w, p.y + (v.y - 0.5f) * h, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            float h = orthographicSize * 2f, wd = h * aspect;
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / wd + 0.5f, (w.y - p.y) / h + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 WorldToScreenPoint(Vector3 w) { var v = WorldToViewportPoint(w); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        public Ray ScreenPointToRay(Vector3 s) { var w = ScreenToWorldPoint(s); return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward); }
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time, m_Length;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == m_Hash;
        public int shortNameHash => m_Hash;
        public int fullPathHash => m_Hash;
        public float normalizedTime => m_Length > 0 ? m_Time / m_Length : 1f;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => false;
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    /// <summary>Remembers the state it was told to play and how long it has played; there are no clips to advance.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        int m_State;
        float m_StateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool isInitialized => true;
        public string currentStateName { get; private set; }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { currentStateName = stateName; Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer, float normalizedTime = 0f) { m_State = stateNameHash; m_StateStart = Time.time; }
        public void CrossFade(string stateName, float t) => Play(stateName);
        public void SetTrigger(string name) => m_Bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(string name) => m_Bools[StringToHash(name)] = false;
        public void SetBool(string name, bool v) => m_Bools[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => m_Bools[id] = v;
        public bool GetBool(string name) => m_Bools.TryGetValue(StringToHash(name), out var v) && v;
        public void SetFloat(string name, float v) => m_Floats[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => m_Floats[id] = v;
        public float GetFloat(string name) => m_Floats.TryGetValue(StringToHash(name), out var v) ? v : 0f;
        public void SetInteger(string name, int v) => m_Ints[StringToHash(name)] = v;
        public int GetInteger(string name) => m_Ints.TryGetValue(StringToHash(name), out var v) ? v : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State, m_Time = (Time.time - m_StateStart) * speed, m_Length = 1f };
        public void StopPlayback() { }
        public void StartPlayback() { }
        public void Rebind() { }
        public void Update(float deltaTime) { }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    /// <summary>Reports playing for its clip's length of (unscaled) time; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        float m_StartTime = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get => m_StartTime < 0 ? 0f : Time.unscaledTime - m_StartTime; set => m_StartTime = Time.unscaledTime - value; }
        public int timeSamples { get => (int)(time * (clip?.frequency ?? 44100)); set => time = value / (float)(clip?.frequency ?? 44100); }
        public bool isPlaying => m_StartTime >= 0f && clip != null && (loop || Time.unscaledTime - m_StartTime < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() => m_StartTime = Time.unscaledTime;
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => m_StartTime = Time.unscaledTime + delay;
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => m_StartTime = -1f;
        public void Pause() => m_StartTime = -1f;
        public void UnPause() => Play();
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
    }
}
