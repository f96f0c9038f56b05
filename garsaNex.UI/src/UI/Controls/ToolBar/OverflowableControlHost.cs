/*
 * Moves one UI element between this presenter and a separate overflow presenter, following the
 * FlexStackPanel.IsOverflowed value on this host. A change handler registered in the constructor
 * swaps the element to the overflow presenter when the value becomes true and back when it becomes
 * false. Dispose detaches it from both.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SL = System.Windows;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.UI.Panels;

namespace garsaNex.UI.Controls.ToolBar
{
    public class OverflowableControlHost : ContentPresenter, IDisposable
    {
        public ContentPresenter OverflowHost { get; private set; }
        public UIElement Element { get; private set; }

        public OverflowableControlHost(UIElement element, ContentPresenter overflowHost)
        {
            Element = element;
            OverflowHost = overflowHost;
            Content = Element;
            this.AddValueChanged(FlexStackPanel.IsOverflowedProperty, OnIsOverflowed);
        }

        private void OnIsOverflowed(object sender, PropertyChangedEventArgsEx e)
        {
            if ((bool)e.NewValue)
            {
                // Cleared first because an element can have only one visual parent at a time.
                Content = null;
                OverflowHost.Content = Element;
            }
            else
            {
                OverflowHost.Content = null;
                Content = Element;
            }
        }

        protected override SL.Size MeasureOverride(SL.Size availableSize)
        {
            // Measures the element itself, so the desired size is reported even while it sits in
            // the overflow presenter.
            Element.Measure(availableSize);
            return Element.DesiredSize; 
        }

        public void Dispose()
        {
            Content = null;
            // Clears the overflow presenter only if it still holds this element, leaving other
            // content there untouched.
            if (OverflowHost != null && OverflowHost.Content == Element)
                OverflowHost.Content = null;
        }
    }
}
