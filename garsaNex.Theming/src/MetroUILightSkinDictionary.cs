/*
 * Empty resource dictionary type for the light skin, built on SkinResourceDictionary.
 */
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public sealed class MetroUILightSkinDictionary : SkinResourceDictionary
    {
        public MetroUILightSkinDictionary()
        {
        }
    }
}
