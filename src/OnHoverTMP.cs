/*
 * Highlights TextMeshPro links under the mouse and opens a link's ID as a URL on click. Each
 * frame, LateUpdate finds the hovered link and restores the previous link from the saved colour
 * arrays. It then recolours the new link through SetLinkToColor, which returns copies of the
 * colours it overwrote.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TMP_Text))]
public class OnHoverTMP : MonoBehaviour, IPointerClickHandler
{
    public bool doesColorChangeOnHover = true;

    public Color hoverColor = new Color(0.23529412f, 0.47058824f, 1f);

    private TMP_Text pTextMeshPro;
    private Canvas pCanvas;
    private Camera pCamera;

    private int pCurrentLink = -1;
    /// <summary>
    /// Holds one full copy of a mesh's vertex colours for each character of the highlighted link,
    /// in link order; it stays empty when no highlight was applied.
    /// </summary>
    private List<Color32[]> pOriginalVertexColors = new List<Color32[]>();

    public bool isLinkHighlighted => pCurrentLink != -1;

    protected virtual void Awake()
    {
        pTextMeshPro = GetComponent<TMP_Text>();
        pCanvas = GetComponentInParent<Canvas>();
        // Overlay canvases are hit-tested with a null camera; other render modes use the canvas
        // camera.
        if (pCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            pCamera = null;
        }
        else
        {
            pCamera = pCanvas.worldCamera;
        }
    }

    private void LateUpdate()
    {
        bool intersectingRectTransform = 
            TMP_TextUtilities.IsIntersectingRectTransform(pTextMeshPro.rectTransform, Input.mousePosition, pCamera);
        int linkIndex = intersectingRectTransform ? 
            TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera) : -1;
        // Leaving a link, or moving straight to another one, restores the old colours first; the
        // list is empty when hover colouring is off, so nothing is restored.
        if (pCurrentLink != -1 && pCurrentLink != linkIndex)
        {
            if (pOriginalVertexColors.Count > 0)
            {
                SetLinkToColor(pCurrentLink, (int linkIdx, int vertIdx) => pOriginalVertexColors[linkIdx][vertIdx]);
            }
            pOriginalVertexColors.Clear();
            pCurrentLink = -1;
        }

        // When there is no link, or it is the same link as last frame, nothing needs to change.
        if (linkIndex == -1 || linkIndex == pCurrentLink) return;
        pCurrentLink = linkIndex;
        if (doesColorChangeOnHover)
        {
            pOriginalVertexColors =
                SetLinkToColor(linkIndex, (int _linkIdx, int _vertIdx) => hoverColor);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, pCamera);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }

    }

    private List<Color32[]> SetLinkToColor(int linkIndex, System.Func<int, int, Color32> colorForLinkAndVert)
    {
        TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
        var oldVertColors = new List<Color32[]>();
        // For each character of the link, its four quad vertices get the colour the delegate
        // returns for that character's offset i and vertex index; invisible characters are saved
        // but left unchanged.
        for (int i = 0; i < linkInfo.linkTextLength; i++)
        {
            int characterIndex = linkInfo.linkTextfirstCharacterIndex + i;
            TMP_CharacterInfo characterInfo = pTextMeshPro.textInfo.characterInfo[characterIndex];
            int meshIndex = characterInfo.materialReferenceIndex;
            int vertexIndex = characterInfo.vertexIndex;
            Color32[] vertexColors = pTextMeshPro.textInfo.meshInfo[meshIndex].colors32;
            // The whole colour array is copied before any change, which lets a later restore index
            // it directly by vertex index.
            oldVertColors.Add(vertexColors.ToArray());
            if (characterInfo.isVisible)
            {
                vertexColors[vertexIndex] = colorForLinkAndVert(i, vertexIndex);
                vertexColors[vertexIndex + 1] = colorForLinkAndVert(i, vertexIndex + 1);
                vertexColors[vertexIndex + 2] = colorForLinkAndVert(i, vertexIndex + 2);
                vertexColors[vertexIndex + 3] = colorForLinkAndVert(i, vertexIndex + 3);
            }
        }

        // Pushes the changed colours to the mesh so they show this frame.
        pTextMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
        return oldVertColors;
    }
}
