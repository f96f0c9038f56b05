namespace garsaNex.UI.Panels
{
    /// <summary>
    /// Whether a FlexStackPanel may grow its children to fill spare room, shrink them when they
    /// overflow, or both.
    /// </summary>
    public enum StretchDirection
    {
        UpOnly,
        DownOnly,
        Both
    }
}
