namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Theme resources known by name; each one's skin resource key is its name.
    /// </summary>
    public enum ThemeKeyword
    {
        ControlBorderBrush,
        ControlForeground,
        MenuItem
    }
}
