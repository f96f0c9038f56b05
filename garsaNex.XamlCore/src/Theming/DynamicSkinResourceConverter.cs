/*
 * Builds skin resource keys from templates by filling "[Key]" placeholders with bound values, then
 * resolves them via SkinResourceConverter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using garsaNex.XamlCore.MultiBinding;

namespace garsaNex.XamlCore.Theming
{
    public class DynamicSkinResourceConverter : IMultiBindingConverter
    {
        public static readonly DynamicSkinResourceConverter Instance = new DynamicSkinResourceConverter();

        public object Convert(IList<BindingItem> bindings, Type targetType, object parameter, CultureInfo culture)
        {
            Func<string, BindingItem, string> replace = (k, b) =>
                k.Replace("[" + b.Key + "]", (b.Binding ?? "").ToString());

            // Each key template passes through every binding in order. Example: template
            // "Button.[State].Fill" with binding Key "State" and value "Hover" becomes
            // "Button.Hover.Fill"; a null binding value leaves an empty string in place of the
            // placeholder.
            var skinResourceKeysAndDefaults = ((IList<string>) parameter)
                .Select(templatedKey => bindings.Aggregate(templatedKey, replace))
                .ToList();

            return SkinResourceConverter.Instance.Convert(skinResourceKeysAndDefaults, targetType, null, culture);
        }
    }
}
