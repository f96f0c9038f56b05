using System;
using System.Windows.Data;
using garsaNex.XamlCore.Converters;

namespace garsaNex.UI.TableGrid
{
    /// <summary>
    /// Converters of the table grid's bindings.
    /// </summary>
    public static class ValueConverters
    {
        /// <summary>
        /// Rounds a double to a whole number both ways, so scroll bars and offsets move by whole
        /// pixels.
        /// </summary>
        public static readonly IValueConverter MathRoundConverter =
            new DelegateConverter(v => Math.Round((double)v), v => Math.Round((double)v));
    }
}
