/*
 * Empty resource dictionary type for the dark skin, built on SkinResourceDictionary.
 */
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public sealed class MetroUIDarkSkinDictionary : SkinResourceDictionary
    {
        public MetroUIDarkSkinDictionary()
        {
        }
    }
}
