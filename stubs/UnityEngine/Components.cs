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
        public int sortingLayerID { get; set; }
        public Material material { get => m_Material ??= new Material { name = "Default (Instance)" }; set => m_Material = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.one);
        MaterialPropertyBlock m_Block;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties;
        /// <summary>Copies the properties set last with SetPropertyBlock into dest.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null) foreach (var kv in m_Block.m_Values.m_Props) dest.m_Values.m_Props[kv.Key] = kv.Value;
        }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = sprite != null ? sprite.bounds.size : Vector3.one;
                return new Bounds(transform.position, Vector3.Scale(s, transform.lossyScale));
            }
        }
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
        public int value => m_Mask;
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
        public float orthographicSize { get; set; } = 5f;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * w, p.y + (v.y - 0.5f) * h, p.z + v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
    }

    /// <summary>The state an Animator plays: its clips are in the controller, an asset that is not here, so it plays a blank clip (one second long, not looping).</summary>
    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        public int fullPathHash => m_Hash;
        public float length => 1f;
        public bool loop => false;
    }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    /// <summary>Remembers the state it was told to play; there are no clips to advance.</summary>
    public class Animator : Behaviour
    {
        int m_State;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime = 0f) => m_State = stateNameHash;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Hash = m_State };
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
        /// <summary>The position in the clip: it wraps while looping and is back at 0 once the source stops.</summary>
        public float time => isPlaying && clip.length > 0f ? (Time.unscaledTime - m_StartTime) * Math.Abs(pitch) % clip.length : 0f;
        public int timeSamples => (int)(time * (clip?.frequency ?? 44100));
        public bool isPlaying => m_StartTime >= 0f && clip != null && (loop || Time.unscaledTime - m_StartTime < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() => m_StartTime = Time.unscaledTime;
        public void PlayOneShot(AudioClip c) { }
        public void Stop() => m_StartTime = -1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
