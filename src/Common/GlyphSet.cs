/*
 * A glyph set asset maps input elements to sprites. Keyboard sets look up entries by the KeyCode
 * of the Rewired keyboard element, other sets by element id, and the first matching ButtonGlyph
 * picks the sprite for the given axis range.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;

namespace Common
{
   [CreateAssetMenu(menuName = "Data/Glyphset", fileName = "Glyphset")]
   public class GlyphSet : ScriptableObject
   {
      public bool IsKeyboard;
      /// <summary>
      /// Hardware GUID strings that GlyphManager compares against the active controller's GUID.
      /// </summary>
      public string[] ControllerGUIDs;
      public bool IsDefault;
      public TMP_SpriteAsset TmpSpriteAsset;
      public List<ButtonGlyph> Glyphs = new List<ButtonGlyph>();
      
      public Sprite GetGlyph(int elementIdentifierId, AxisRange axisRange)
      {
         if (Glyphs == null)
            return null;

         ButtonGlyph buttonGlyph = null;
         if (IsKeyboard)
         {
            var key = ReInput.controllers.Keyboard.GetKeyCodeById(elementIdentifierId);
            buttonGlyph = Glyphs.FirstOrDefault(g => g.Key == key);
         }
         else
         {
            buttonGlyph = Glyphs.FirstOrDefault(g => g.ElementIdentifierId == elementIdentifierId);
         }

         return buttonGlyph != null ? buttonGlyph.GetGlyph(axisRange) : null;
      }
   }
}
