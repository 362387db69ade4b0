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
        public int sortingOrder { get; set; }
        public Material material { get => m_Material ??= new Material { name = "Default (Instance)" }; set => m_Material = value; }
        public Material[] materials { get => new[] { material }; set => m_Material = value != null && value.Length > 0 ? value[0] : null; }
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

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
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
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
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
    }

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
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public float aspect { get => (float)Screen.width / Screen.height; set { } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * w, p.y + (v.y - 0.5f) * h, p.z + v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public void Render() { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time, m_Length;
        public int fullPathHash => m_Hash;
        public float normalizedTime => m_Length > 0 ? m_Time / m_Length : 1f;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => false;
    }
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
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer, float normalizedTime = 0f) { m_State = stateNameHash; m_StateStart = Time.time; }
        public void SetFloat(string name, float v) => m_Floats[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => m_Floats[id] = v;
        public float GetFloat(string name) => m_Floats.TryGetValue(StringToHash(name), out var v) ? v : 0f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State, m_Time = (Time.time - m_StateStart) * speed, m_Length = 1f };
        public void StopPlayback() { }
        public void Update(float deltaTime) { }
    }

    /// <summary>Reports playing for its clip's length of (unscaled) time; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        float m_StartTime = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public int priority { get; set; } = 128;
        public float time { get => m_StartTime < 0 ? 0f : Time.unscaledTime - m_StartTime; set => m_StartTime = Time.unscaledTime - value; }
        public int timeSamples { get => (int)(time * (clip?.frequency ?? 44100)); set => time = value / (float)(clip?.frequency ?? 44100); }
        public bool isPlaying => m_StartTime >= 0f && clip != null && (loop || Time.unscaledTime - m_StartTime < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() => m_StartTime = Time.unscaledTime;
        public void Play(ulong delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => m_StartTime = -1f;
        public void Pause() => m_StartTime = -1f;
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
