// Stand-in for the Unity engine's asset types and Resources: data (TextAsset) is read from the files
// that ship with the game (src/Resources, copied beside the build); art (Sprite, AudioClip, Texture2D,
// Material, prefabs …) is a blank placeholder, one per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlwaysAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponentAttribute : Attribute { }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null) { Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name."); return null; }
            return CreateInstance(type);
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Placeholders.FillEmpty(o, 0);
            World.RegisterAsset(o);
            var awake = type.GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            awake?.Invoke(o, null);
            var enable = type.GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            enable?.Invoke(o, null);
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() => text;
    }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; }
        /// <summary>
        /// The format and mipChain arguments are ignored, so format stays RGBA32, whereas Unity's
        /// texture takes the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        /// <summary>
        /// Returns the nearest pixel at the floored position, whereas Unity blends the four
        /// surrounding pixels and applies the texture's wrap mode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel(Mathf.FloorToInt(u * (width - 1)), Mathf.FloorToInt(v * (height - 1)));
        /// <summary>
        /// Fixed true here; in Unity an imported texture is readable only when its import settings
        /// allow it.
        /// </summary>
        public bool isReadable => true;
        public TextureFormat format { get; } = TextureFormat.RGBA32;
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        public Texture2D texture { get => m_Texture ??= new Texture2D((int)rect.width, (int)rect.height) { name = name }; internal set => m_Texture = value; }
        public Rect rect { get; internal set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Vector2 pivot { get; internal set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; internal set; } = 100f;
        public Vector2 textureRectOffset { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    /// <summary>Holds the properties set on it, so what a script sets it reads back; nothing is drawn.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(int id, float v) => m_Props[id] = v;
        public void SetColor(string n, Color v) => m_Props[Shader.PropertyToID(n)] = v;
        public void SetColor(int id, Color v) => m_Props[id] = v;
        public Color GetColor(string n) => m_Props.TryGetValue(Shader.PropertyToID(n), out var v) && v is Color c ? c : Color.white;
        public void SetVector(string n, Vector4 v) => m_Props[Shader.PropertyToID(n)] = v;
        public void SetVector(int id, Vector4 v) => m_Props[id] = v;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Material m_Values = new Material();
        public void SetColor(string n, Color v) => m_Values.SetColor(n, v);
        public void Clear() => m_Values.m_Props.Clear();
    }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21 }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 2;
    }

    public class AnimationClip : Object { public float length { get; set; } = 1f; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0]; }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() => s_Cache.Clear();

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        static string DataFile(string path)
        {
            string baseName = Path.Combine(Root, Normalize(path));
            string dir = Path.GetDirectoryName(baseName);
            if (dir == null || !Directory.Exists(dir)) return null;
            string file = Path.GetFileName(baseName);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
        }

        /// <summary>Where the engine would tell the asset's type from the file, the stand-in tells it from the folder.</summary>
        static Type GuessType(string path)
        {
            string p = Normalize(path).ToLowerInvariant();
            if (DataFile(path) != null) return typeof(TextAsset);
            if (p.StartsWith("sounds/") || p.StartsWith("audio/") || p.StartsWith("music/")) return typeof(AudioClip);
            if (p.StartsWith("materials/")) return typeof(Material);
            return typeof(GameObject);
        }

        public static Object Load(string path) => Load(path, GuessType(path));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Only a TextAsset can come back null; any other type gets a blank placeholder even when
        /// nothing exists at the path, where Unity would return null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            if (s_Cache.TryGetValue((path, systemTypeInstance), out var cached) && !Object.IsNull(cached)) return cached;
            Object result;
            if (systemTypeInstance == typeof(TextAsset))
            {
                string f = DataFile(path);
                if (f == null) return null;
                result = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
                World.RegisterAsset(result);
            }
            else if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                var go = Placeholders.NewPlaceholderObject(Path.GetFileName(path), null, true);
                Engine.PrefabHook?.Invoke(path, go);
                result = systemTypeInstance == typeof(GameObject) ? go : (Object)go.GetComponent(systemTypeInstance);
            }
            else result = Placeholders.MakeAsset(systemTypeInstance, Path.GetFileName(path));
            s_Cache[(path, systemTypeInstance)] = result;
            return result;
        }

        /// <summary>
        /// LoadAll always returns this many entries whatever the folder holds, whereas Unity
        /// returns only the assets found at the path, possibly none.
        /// </summary>
        const int PlaceholderCount = 64;
        /// <summary>The art in a folder (the scripts load sprite sheets): PlaceholderCount blank assets, named as the engine names a sheet's sprites.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            string leaf = Path.GetFileName(path);
            return Enumerable.Range(0, PlaceholderCount).Select(i => Load<T>($"{path}/{leaf}_{i}")).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // Loaded at once and marked done before returning, whereas in Unity the request
            // finishes over later frames and isDone is false until then.
            var r = new ResourceRequest { m_Asset = Load(path, typeof(T)) };
            r.Complete();
            return r;
        }
        /// <summary>
        /// Unloads nothing and is done at once, whereas Unity frees unreferenced assets over later
        /// frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}
