/*
 * Holds the sprites shown for one input element, identified by element id or key code, and picks
 * the sprite that matches an axis range.
 */
using System;
using Rewired;
using UnityEngine;
namespace Common {
    [Serializable]
    public class ButtonGlyph {
        public bool IsKey;
        public int ElementIdentifierId;
        public KeyCode Key;
        public Sprite Glyph;
        public bool IsAxis;
        public Sprite GlyphPos;
        public Sprite GlyphNeg;
        public Sprite GetGlyph(AxisRange axisRange) {
            switch (axisRange) {
                case AxisRange.Full: return Glyph;
                // A half range falls back to the full glyph unless the element is an axis and has
                // a sprite for that half.
                case AxisRange.Positive: return GlyphPos != null && IsAxis ? GlyphPos : Glyph;
                case AxisRange.Negative: return GlyphNeg != null && IsAxis ? GlyphNeg : Glyph;
                default: return null;
            }
        }
    }
}
