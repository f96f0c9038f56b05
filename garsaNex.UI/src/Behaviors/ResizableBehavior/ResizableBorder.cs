/*
 * Attached switch for a Border. Turning it on enables ResizableBehavior on the border with the
 * border as its own resize target and enables ResizableBorderHandler's edge hit-testing. Turning
 * it off disables both and clears the target.
 */
namespace garsaNex.Behaviors.ResizableBehavior
{
    #region

    using System.Windows;
    using System.Windows.Controls;
    using garsaNex.XamlCore;

    #endregion

    public static class ResizableBorder
    {
        #region Static Fields

        public static readonly DependencyProperty IsEnabledProperty = DependencyPropertyManager.RegisterAttached(
            "IsEnabled", 
            typeof(bool), 
            typeof(ResizableBorder), 
            new PropertyMetadata(false, OnIsEnabledPropertyChanged));

        #endregion

        #region Methods

        public static bool GetIsEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(UIElement element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        private static void Deinitialize(Border border)
        {
            ResizableBehavior.SetIsEnabled(border, false);
            ResizableBehavior.SetResizeTarget(border, null);
            ResizableBorderHandler.SetIsEnabled(border, false);
        }

        private static void Initialize(Border border)
        {
            ResizableBehavior.SetIsEnabled(border, true);
            ResizableBehavior.SetResizeTarget(border, border);
            ResizableBorderHandler.SetIsEnabled(border, true);
        }

        private static void OnIsEnabledPropertyChanged(
            DependencyObject depObj, 
            DependencyPropertyChangedEventArgs args)
        {
            // The cast throws if the property is set on anything other than a Border.
            var border = (Border)depObj;
            var oValue = (bool)args.OldValue;
            var nValue = (bool)args.NewValue;

            // Teardown for the old value runs before setup for the new one.
            if (oValue)
            {
                Deinitialize(border);
            }

            if (nValue)
            {
                Initialize(border);
            }
        }

        #endregion
    }
}
