using garsaNex.XamlCore.Theming;

namespace Lanvafen.AgOlap.Themes
{
    /// <summary>
    /// A Lanvafen theme built on one of the garsaNex themes, under that theme's name.
    /// </summary>
    public abstract class LanvafenTheme : ThemeBase
    {
        private readonly ThemeBase theme;

        protected LanvafenTheme(ThemeBase theme)
        {
            this.theme = theme;
        }

        public override string Name
        {
            get { return this.theme.Name; }
        }
    }
}
