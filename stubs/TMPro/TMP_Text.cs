// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshPro), the text info they expose and
// TMP_TextUtilities. Nothing is drawn: a text component holds its text and settings. Its text info is
// a rough layout of the text inside the rect (rich-text tags removed, <link> ranges recorded, each
// character an advance of half the font size, lines 1.2 font sizes apart, wrapped at word breaks), so
// links can be found under a screen point.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public class TMP_SpriteAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
        internal char character;
        internal Vector2 bottomLeft, topRight;
    }

    public struct TMP_LinkInfo
    {
        internal string linkID;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        public string GetLinkID() => linkID;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public TMP_CharacterInfo[] characterInfo;
        public TMP_LinkInfo[] linkInfo;
        public TMP_MeshInfo[] meshInfo;
    }

    public abstract class TMP_Text : Graphic
    {
        string m_Text = "";
        [NonSerialized] TMP_TextInfo m_TextInfo;
        [NonSerialized] string m_TextInfoKey;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        /// <summary>
        /// The layout behind textInfo always uses fontSize, and enableAutoSizing, fontSizeMin and
        /// fontSizeMax are only stored here. TextMesh Pro, when auto-sizing is on, picks a size
        /// between the minimum and maximum so that the text fits.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public float lineSpacing { get; set; }
        public Vector4 margin { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>Pushes changed vertex data to the mesh; nothing is drawn.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }

        /// <summary>The layout of the current text, rebuilt when the text, its settings or the rect change.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                // Reading textInfo lays the text out again here whenever the key changes. In
                // TextMesh Pro the getter only returns the info left by the last mesh generation,
                // so it changes only after a canvas rebuild or ForceMeshUpdate.
                Rect r = rectTransform.rect;
                string key = $"{m_Text}\u0001{fontSize}\u0001{lineSpacing}\u0001{margin}\u0001{r}";
                if (m_TextInfo == null || key != m_TextInfoKey)
                {
                    m_TextInfo = TextLayout.Build(m_Text, fontSize, lineSpacing, margin, r, color);
                    m_TextInfoKey = key;
                }
                return m_TextInfo;
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }

    public static class TMP_TextUtilities
    {
        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera)
            => ScreenPoints.Contains(rectTransform, position, camera);

        /// <summary>The index in textInfo.linkInfo of the link with a character under the screen position, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            Vector2 p = ScreenPoints.ToLocal(text.rectTransform, position, camera);
            var info = text.textInfo;
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                var link = info.linkInfo[i];
                for (int c = link.linkTextfirstCharacterIndex; c < link.linkTextfirstCharacterIndex + link.linkTextLength; c++)
                {
                    var ch = info.characterInfo[c];
                    if (p.x >= ch.bottomLeft.x && p.x <= ch.topRight.x && p.y >= ch.bottomLeft.y && p.y <= ch.topRight.y) return i;
                }
            }
            return -1;
        }
    }

    internal static class TextLayout
    {
        internal static TMP_TextInfo Build(string text, float fontSize, float lineSpacing, Vector4 margin, Rect rect, Color color)
        {
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            int linkStart = -1;
            string linkId = null;
            for (int i = 0; i < text.Length; i++)
            {
                // Every span from < to the next > is dropped, whatever its name, and only link, br
                // and sprite tags have an effect. TextMesh Pro prints a tag it does not recognise
                // as ordinary characters and applies tags such as b, color and size.
                int close = text[i] == '<' ? text.IndexOf('>', i + 1) : -1;
                if (close < 0) { chars.Add(new TMP_CharacterInfo { character = text[i], isVisible = !char.IsWhiteSpace(text[i]) }); continue; }
                string tag = text.Substring(i + 1, close - i - 1).Trim();
                string name = tag.Split('=', ' ')[0].ToLowerInvariant();
                if (name == "link" && tag.Contains('='))
                {
                    linkId = tag.Substring(tag.IndexOf('=') + 1).Trim().Trim('"', '\'');
                    linkStart = chars.Count;
                }
                else if (name == "/link" && linkStart >= 0)
                {
                    links.Add(new TMP_LinkInfo { linkID = linkId, linkTextfirstCharacterIndex = linkStart, linkTextLength = chars.Count - linkStart });
                    linkStart = -1;
                }
                else if (name == "br") chars.Add(new TMP_CharacterInfo { character = '\n' });
                else if (name == "sprite") chars.Add(new TMP_CharacterInfo { character = '\uFFFC', isVisible = true });
                i = close;
            }

            float advance = fontSize * 0.5f, lineHeight = fontSize * 1.2f + fontSize * 0.01f * lineSpacing;
            float left = rect.xMin + margin.x, top = rect.yMax - margin.y, width = rect.width - margin.x - margin.z;
            var arr = chars.ToArray();
            int line = 0, lineStart = 0, lastSpace = -1;
            float x = 0f;
            for (int i = 0; i < arr.Length; i++)
            {
                char c = arr[i].character;
                if (c == '\n') { Place(ref arr[i], left + x, top, line, advance, lineHeight); line++; x = 0f; lineStart = i + 1; lastSpace = -1; continue; }
                if (x + advance > width && x > 0f && c != ' ')
                {
                    int from = lastSpace >= lineStart ? lastSpace + 1 : i;
                    line++; x = 0f; lineStart = from; lastSpace = -1;
                    for (int j = from; j < i; j++) { Place(ref arr[j], left + x, top, line, advance, lineHeight); x += advance; }
                }
                if (c == ' ') lastSpace = i;
                Place(ref arr[i], left + x, top, line, advance, lineHeight);
                x += advance;
            }
            for (int i = 0; i < arr.Length; i++) arr[i].vertexIndex = 4 * i;

            var colors = new Color32[arr.Length * 4];
            for (int i = 0; i < colors.Length; i++) colors[i] = color;
            return new TMP_TextInfo { characterInfo = arr, linkInfo = links.ToArray(), meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } } };
        }

        static void Place(ref TMP_CharacterInfo ch, float x, float top, int line, float advance, float lineHeight)
        {
            ch.bottomLeft = new Vector2(x, top - (line + 1) * lineHeight);
            ch.topRight = new Vector2(x + advance, top - line * lineHeight);
        }
    }
}
