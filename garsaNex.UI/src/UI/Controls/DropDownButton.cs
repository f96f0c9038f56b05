/*
 * Provides a button whose click inverts an IsOpen flag stored as a dependency property, and the
 * property's change callback then raises Opened when the flag becomes true or Closed when it
 * becomes false. DropDownControl and IsDropDownOpen forward to DropDownContent and IsOpen, so
 * either name reads and writes the same stored values and triggers the same events. A plain
 * description type and a list of it, for window buttons, are declared alongside.
 */
using System;
using System.Windows;
using garsaNex.UI.Controls.Primitives;using garsaNex.UI;using garsaNex.XamlCore;using PropertyCore = garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls
{
    public class DropDownButton : ButtonBase
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyPropertyManager.Register("DropDownContent", typeof(object), typeof(DropDownButton), new PropertyMetadata(null));
        public static readonly DependencyProperty PlacementProperty = DependencyPropertyManager.Register("Placement", typeof(PlacementMode), typeof(DropDownButton), new PropertyMetadata(PlacementMode.Bottom));
        /// <summary>
        /// The change callback routes to OnIsOpenChanged, so the events fire whether IsOpen changes
        /// by a click, by code or through IsDropDownOpen.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyPropertyManager.Register("IsOpen", typeof(bool), typeof(DropDownButton), new PropertyMetadata(false, PropertyCore.DP.Callback<DropDownButton>(delegate(DropDownButton b) { b.OnIsOpenChanged(); })));
        public static readonly DependencyProperty AutoCloseModeProperty = DependencyPropertyManager.Register("AutoCloseMode", typeof(AutoCloseMode), typeof(DropDownButton), new PropertyMetadata(AutoCloseMode.None));
        public AutoCloseMode AutoCloseMode { get { return (AutoCloseMode)GetValue(AutoCloseModeProperty); } set { SetValue(AutoCloseModeProperty, value); } }
        public DropDownButton() { DefaultStyleKey = typeof(DropDownButton); }
        public event EventHandler Closed;
        public object DropDownContent { get { return GetValue(DropDownContentProperty); } set { SetValue(DropDownContentProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public event EventHandler Opened;
        public PlacementMode Placement { get { return (PlacementMode)GetValue(PlacementProperty); } set { SetValue(PlacementProperty, value); } }
        /// <summary>
        /// The later names of DropDownContent and IsOpen.
        /// </summary>
        public object DropDownControl { get { return DropDownContent; } set { DropDownContent = value; } }
        public bool IsDropDownOpen { get { return IsOpen; } set { IsOpen = value; } }
        /// <summary>
        /// base.OnClick runs first, then IsOpen is inverted: a closed button opens and an open one
        /// closes, and that change raises the matching event.
        /// </summary>
        protected override void OnClick() { base.OnClick(); IsOpen = !IsOpen; }
        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnClosed() { var h = Closed; if (h != null) h(this, EventArgs.Empty); }
        protected virtual void OnOpened() { var h = Opened; if (h != null) h(this, EventArgs.Empty); }
        /// <summary>
        /// Runs after the new value is stored, so true gives Opened and false gives Closed.
        /// </summary>
        void OnIsOpenChanged() { if (IsOpen) OnOpened(); else OnClosed(); }
    }
}

namespace garsaNex.UI
{
    /// <summary>
    /// Carries a command, its parameter and the content to show for one button, with no behavior of
    /// its own.
    /// </summary>
    public class WindowButtonDescription
    {
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public object Content { get; set; }
    }
    public class WindowButtonsSource : System.Collections.Generic.List<WindowButtonDescription> { }
}
