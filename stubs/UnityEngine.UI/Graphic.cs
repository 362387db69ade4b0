// Stand-in for UnityEngine.UI's Graphic and Image, with VertexHelper/UIVertex for custom meshes.
// Nothing is drawn: a graphic keeps its colour, material, sprite and fill settings, and is a raycast
// target for the event system.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        static Texture2D s_WhiteTexture;
        Material m_Material;

        [ModuleInitializer]
        internal static void Register()
        {
            Placeholders.RegisterConcrete(typeof(Graphic), typeof(Image));
            Engine.OnReset(() => { s_DefaultMaterial = null; s_WhiteTexture = null; });
        }

        /// <summary>The material shared by every graphic that has none of its own.</summary>
        internal static Material DefaultMaterial => s_DefaultMaterial ??= new Material { name = "Default UI Material" };

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get => m_Material != null ? m_Material : DefaultMaterial; set => m_Material = value; }
        public virtual Texture mainTexture => s_WhiteTexture ??= new Texture2D(4, 4);
        public RectTransform rectTransform => (RectTransform)transform;

        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>Asks for the mesh to be rebuilt; nothing is drawn, so there is nothing to rebuild.</summary>
        public void SetVerticesDirty() { }

        /// <summary>Where a graphic fills its mesh (the game's own graphics override it); nothing is drawn, so nothing asks for a mesh.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }

        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public override Texture mainTexture => sprite != null && sprite.texture != null ? sprite.texture : base.mainTexture;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }
        public void AddVert(UIVertex v) => m_Vertices.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
    }
}
