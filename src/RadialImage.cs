/*
 * Draws one textured quad over the pixel-adjusted rect and packs the fill amount, InnerRadius and
 * Scale into every vertex's uv1 channel. Any radial shape is left to the material's shader, which
 * reads those values. Setting Fill marks the vertices dirty so OnPopulateMesh rebuilds the quad
 * with the new value.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class RadialImage : Graphic
{
    [FormerlySerializedAs("Fill")]
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float _fill = 1.0f;

    public float Fill
    {
        get { return _fill; }
        // No clamping happens here; the Range attribute limits only inspector edits, so code can
        // store values outside 0..1.
        set
        {
            _fill = value;
            SetVerticesDirty();
        }
    }
    
    [Range(0.0f, 1.0f)]
    public float InnerRadius;
    public float Scale = 1.0f;

    public Texture Texture;

    public override Texture mainTexture
    {
        get
        {
            return Texture;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        var rect = GetPixelAdjustedRect();
        var v = new Vector4(rect.x, rect.y, rect.x + rect.width, rect.y + rect.height);
        var uv0 = new Vector4(0, 0, 1, 1);
        // uv1 holds x = fill, y = InnerRadius, z = Scale and w = 0, and is the same on all four
        // vertices.
        var uv1 = new Vector4(_fill, InnerRadius, Scale, 0);
        var c32 = (Color32)color;
        
        vh.Clear();
        // Vertices go bottom-left, top-left, top-right, bottom-right as indices 0 to 3, and the
        // two triangles below split the quad along the 0–2 diagonal.
        vh.AddVert(new UIVertex
        {
            position = new Vector3(v.x, v.y),
            color = c32,
            uv0 = new Vector2(uv0.x, uv0.y),
            uv1 = uv1
        });
        vh.AddVert(new UIVertex
        {
            position = new Vector3(v.x, v.w),
            color = c32,
            uv0 = new Vector2(uv0.x, uv0.w),
            uv1 = uv1
        });
        vh.AddVert(new UIVertex
        {
            position = new Vector3(v.z, v.w),
            color = c32,
            uv0 = new Vector2(uv0.z, uv0.w),
            uv1 = uv1
        });
        vh.AddVert(new UIVertex
        {
            position = new Vector3(v.z, v.y),
            color = c32,
            uv0 = new Vector2(uv0.z, uv0.y),
            uv1 = uv1
        });
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }
}
