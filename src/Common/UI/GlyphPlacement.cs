namespace Common.UI
{
    /// <summary>
    /// Where a selectable shows its button glyph; serialized, so the order is kept.
    /// </summary>
    public enum GlyphPlacement
    {
        None = 0,
        Left,
        Right,
        Up,
        Down,
        Inside
    }
}
