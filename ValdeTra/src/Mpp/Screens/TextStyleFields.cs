namespace ValdeTra.Mpp
{
    /// <summary>
    /// The part of a text style that a format command changes.
    /// </summary>
    public enum TextStyleFields
    {
        FontName,
        FontSize,
        Bold,
        Italic,
        Underline,
        Strikethrough,
        Color,
        BackColor,
        BackPattern
    }
}
