using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// Holds one tile and turns it by its template's visual states (Visible, Hidden). IsInTransition
    /// is true from the start of a state change until its transition ends.
    /// </summary>
    public class SpinTileContainer : ContentControl
    {
        public static readonly DependencyProperty IsInTransitionProperty = DependencyPropertyManager.Register("IsInTransition", typeof(bool), typeof(SpinTileContainer), new PropertyMetadata(false));

        public SpinTileContainer()
        {
            DefaultStyleKey = typeof(SpinTileContainer);
        }

        public bool IsInTransition
        {
            get { return (bool)GetValue(IsInTransitionProperty); }
            set { SetValue(IsInTransitionProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The visual state groups live on the template's root.
            var root = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as FrameworkElement : null;
            if (root == null)
                return;

            foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(root))
            {
                group.CurrentStateChanging += (sender, e) => IsInTransition = true;
                group.CurrentStateChanged += (sender, e) => IsInTransition = false;
            }
        }
    }
}
