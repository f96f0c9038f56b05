using System;
using System.Windows.Markup;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// XAML markup extension for a localized string: <c>{RLoc Key}</c> gives the string of that key in
    /// Localization's resources, in Localization.Culture.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class RLoc : MarkupExtension
    {
        public RLoc(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// The resource key.
        /// </summary>
        public string Key { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Localization.ResourceManager.GetString(this.Key, Localization.Culture);
        }
    }
}
