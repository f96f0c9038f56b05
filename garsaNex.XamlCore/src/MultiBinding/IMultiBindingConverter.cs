using System;
using System.Collections.Generic;
using System.Globalization;

namespace garsaNex.XamlCore.MultiBinding
{
    /// <summary>
    /// Interface definition for multi binding converters.
    /// </summary>
    public interface IMultiBindingConverter
    {
        /// <summary>
        /// Converts any list of objects to another type.
        /// </summary>
        /// <param name="bindings">Bindings values as objects in a readonly list.</param>
        /// <param name="targetType">Target type of the conversion.</param>
        /// <param name="parameter">Converter parameter.</param>
        /// <param name="culture">Under which culture the conversion should be takein place.</param>
        /// <returns></returns>
        object Convert(IList<BindingItem> bindings, Type targetType, object parameter, CultureInfo culture);
    }
}
