namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// A theme made of its own resource dictionary and a skin. The skin is merged into the theme's
    /// dictionary, so a look-up there also finds the skin's values.
    /// </summary>
    public abstract class SkinnedTheme<TTheme, TSkin> : ThemeBase
        where TTheme : ThemeResourceDictionary, new()
        where TSkin : SkinResourceDictionary, new()
    {
        protected SkinnedTheme()
        {
            ThemeDictionary = new TTheme();
            SkinDictionary = new TSkin();
            ThemeDictionary.MergedDictionaries.Add(SkinDictionary);
        }

        public TTheme ThemeDictionary { get; private set; }

        public TSkin SkinDictionary { get; private set; }

        /// <summary>
        /// Puts the resource's value into the skin under the resource's key, replacing one there.
        /// </summary>
        protected void AddThemeResource(ThemeResource themeResource)
        {
            SkinDictionary[themeResource.Key] = themeResource.Value;
        }
    }
}
