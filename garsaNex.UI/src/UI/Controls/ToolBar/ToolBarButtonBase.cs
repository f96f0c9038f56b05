/*
 * Gives toolbar buttons the toolbar button look and turns an ImageSource into an Image shown as
 * the content, so a derived button only needs to set the image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// A button drawn with the toolbar button style; setting ImageSource makes that image its content.
    /// </summary>
    public abstract class ToolBarButtonBase : Button
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyPropertyManager.Register("ImageSource", typeof(ImageSource), typeof(ToolBarButtonBase), new PropertyMetadata(null, OnImageSourceChanged));

        protected ToolBarButtonBase()
        {
            // A resource reference rather than a fixed style: the button takes whatever
            // ButtonStyleKey resource it finds, and follows it if that resource is replaced.
            SetResourceReference(StyleProperty, System.Windows.Controls.ToolBar.ButtonStyleKey);
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Replaces Content on every change, which discards any content set before. Stretch None
        /// shows the image at its own size, and clearing ImageSource clears the content.
        /// </summary>
        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolBarButtonBase)d).Content = e.NewValue == null ? null : new Image { Source = (ImageSource)e.NewValue, Stretch = Stretch.None };
        }
    }
}
