using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace garsaNex.XamlCore.Extensions
{
    /// <summary>
    /// Operation modes of the VisualBrush markup extension.
    /// </summary>
    public enum VisualBrushMode
    {
        /// <summary>
        /// VisualBrush will be disabled be default and will only get iniitalized once.
        /// </summary>
        Disabled = 0,
        /// <summary>
        /// VisulaBrush initializes when <see cref="FrameworkElement"/> size changes
        /// </summary>
        RefreshOnSizeChange = 1,
        /// <summary>
        /// VisualBrush gets every frame updated.
        /// </summary>
        RefreshOnRender = 2,
        /// <summary>
        /// VisualBrush initializes once, after the next layout pass.
        /// </summary>
        OnLayoutUpdate = 3
    }
}
