/*
 * Renders one glyph row: a pooled set of Image instances for button sprites plus an optional
 * localized label. Init with a table and key turns the label on and caches the table and key for
 * UpdateText, while the sprite-only Init overloads turn the label off. Both paths resize the image
 * pool first and then refresh the text.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Display
{
    public class GlyphDisplayEntry : MonoBehaviour
    {
        [SerializeField] private Image _glyphImagePrefab;
        [SerializeField] private Transform _imageParent;
        [SerializeField] private TMP_Text _text;

        /// <summary>
        /// Image pool reused by position under _imageParent; surplus images are deactivated, not
        /// destroyed.
        /// </summary>
        private List<Image> _additionalImages = new List<Image>();

        private string _cachedTable;
        private string _cachedKey;
        /// <summary>
        /// Set only by the Init overloads; UpdateText reads it to show or hide the label.
        /// </summary>
        private bool _hasText;

        public void Init(string table, string key, List<Sprite> glyphs)
        {
            _hasText = true;
            _cachedTable = table;
            _cachedKey = key;
            ManageAdditionalGlyphs(glyphs);
            UpdateText();
        }

        public void Init(Sprite glyph)
        {
            List<Sprite> sprites = new List<Sprite>(){glyph};
            Init(sprites);
        }

        public void Init(List<Sprite> glyphs)
        {
            _hasText = false;
            ManageAdditionalGlyphs(glyphs);
            UpdateText();
        }

        public void UpdateText()
        {
            _text.gameObject.SetActive(_hasText);

            if (!_hasText)
            {
                return;
            }

            string localizedString = LocalizationManager.Instance.GetLocalizedString(_cachedTable, _cachedKey);

            // Falls back to the raw key when the lookup returns null or an empty string.
            if (string.IsNullOrEmpty(localizedString))
            {
                localizedString = _cachedKey;
            }

            _text.text = localizedString;
        }

        private void ManageAdditionalGlyphs(List<Sprite> glyphs)
        {
            // An empty list hides every image, so an entry can show only its text.
            if (glyphs.Count <= 0)
            {
                HideAllAdditionalImages();
                return;
            }

            for (int i = 0; i < glyphs.Count; i++)
            {
                var glyph = glyphs[i];
                var instance = GetOrCreateInstance(i);
                instance.sprite = glyph;
                instance.gameObject.SetActive(true);
            }

            // Hides images left over from a longer previous list: with 3 pooled images and 1
            // glyph, indices 1 and 2 are hidden.
            if (_additionalImages.Count > glyphs.Count)
            {
                for (int i = glyphs.Count; i < _additionalImages.Count; i++)
                {
                    _additionalImages[i].gameObject.SetActive(false);
                }
            }
        }

        private void HideAllAdditionalImages()
        {
            foreach (var image in _additionalImages)
            {
                image.gameObject.SetActive(false);
            }
        }

        private Image GetOrCreateInstance(int index)
        {
            if (_additionalImages.Count > index)
            {
                return _additionalImages[index];
            }

            var image = Instantiate(_glyphImagePrefab, _imageParent);
            _additionalImages.Add(image);
            return image;
        }
    }
}
