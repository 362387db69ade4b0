/*
 * Keeps a layout element's preferred width equal to its current height times a fixed aspect ratio,
 * recomputed every frame in play mode and in the editor.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Mobile
{
    [RequireComponent(typeof(LayoutElement))]
    [ExecuteAlways]
    public class SetPreferredWidthByHeight : MonoBehaviour
    {
        private LayoutElement _layoutElement;
        private RectTransform _rectTransform;
        [SerializeField] private float _targetAspectRatio = (16f/9f);
        
        private void Start()
        {
            _layoutElement = GetComponent<LayoutElement>();
            _rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // Example: a height of 90 with the default 16:9 ratio gives a width of 160.
            var width = _rectTransform.rect.height * _targetAspectRatio;
            _layoutElement.preferredWidth = width;
        }
    }
}
