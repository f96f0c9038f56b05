namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// A theme, known by its name.
    /// </summary>
    public abstract class ThemeBase
    {
        public abstract string Name { get; }
    }
}
