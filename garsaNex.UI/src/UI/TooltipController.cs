using System.Windows;
using System.Windows.Controls;

namespace garsaNex.UI
{
    /// <summary>
    /// Shows ToolTipContent as the tooltip of the element it was made for.
    /// </summary>
    public class TooltipController
    {
        private readonly DependencyObject element;

        /// <summary>
        /// The element must be a DependencyObject, e.g. a control's Content.
        /// </summary>
        public TooltipController(object element)
        {
            this.element = (DependencyObject)element;
        }

        public object ToolTipContent
        {
            get { return ToolTipService.GetToolTip(element); }
            set { ToolTipService.SetToolTip(element, value); }
        }
    }
}
