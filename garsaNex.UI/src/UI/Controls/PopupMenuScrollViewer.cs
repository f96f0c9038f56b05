/*
 * Shows a vertically scrolling popup area whose optional up and down template parts scroll the
 * content while the mouse hovers over them. OnApplyTemplate finds PART_ScrollViewer and the two
 * scroll parts, watches the viewer's computed scrollbar visibility and vertical offset, and
 * recomputes CanScrollUp and CanScrollDown whenever either changes, raising PropertyChanged so the
 * template can show or hide the parts. Entering a scroll part starts a DispatcherTimer that
 * repeats LineUp or LineDown every ScrollRepeatDelay, and leaving it stops the timer. The
 * queryStopTimer flag is shared by the timer tick and UpdateScrollFlags, which together stop the
 * timer after a tick whose scroll caused no reported change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// ScrollViewer for the PopupMenu
    /// </summary>
    public class PopupMenuScrollViewer : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="ScrollRepeatDelay"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollRepeatDelayProperty =
            DependencyPropertyManager.Register("ScrollRepeatDelay",
                                               typeof(TimeSpan), typeof(PopupMenuScrollViewer), new PropertyMetadata(TimeSpan.FromMilliseconds(40d)));

        private bool canScrollDown;
        private bool canScrollUp;
        /// <summary>
        /// Set by every timer tick and cleared by UpdateScrollFlags; a tick that finds it still set
        /// treats the previous scroll as having changed nothing and stops the timer.
        /// </summary>
        private bool queryStopTimer;
        private UIElement scrollDownElement;
        /// <summary>
        /// The running repeat timer, or null when no scroll part is hovered; StopTimer discards it
        /// so each hover gets a fresh timer with the current delay.
        /// </summary>
        private DispatcherTimer scrollTimer;
        private UIElement scrollUpElement;
        private ScrollViewer scrollViewer;

        /// <summary>
        /// Creates a new instance of the class
        /// </summary>
        public PopupMenuScrollViewer()
        {
            this.DefaultStyleKey = typeof(PopupMenuScrollViewer);
        }

        /// <summary>
        /// true if the scroll down button should be show, fasle otherwise
        /// </summary>
        public bool CanScrollDown
        {
            get { return this.canScrollDown; }
            private set
            {
                // Raises PropertyChanged only on an actual change, so repeated offset updates with
                // the same result send no notification.
                if (this.canScrollDown == value) 
                    return;
                this.canScrollDown = value;
                this.OnPropertyChanged("CanScrollDown");
            }
        }

        /// <summary>
        /// true if the scroll up button should be shown, false otherwise
        /// </summary>
        public bool CanScrollUp
        {
            get { return this.canScrollUp; }
            private set
            {
                if (this.canScrollUp == value) 
                    return;
                this.canScrollUp = value;
                this.OnPropertyChanged("CanScrollUp");
            }
        }

        private bool IsBottom
        {
            get { return this.scrollViewer != null ? this.scrollViewer.IsAtBottom() : false; }
        }

        private bool IsTop
        {
            get { return this.scrollViewer != null ? this.scrollViewer.IsAtTop() : false; }
        }

        /// <summary>
        /// Delay between two consecutive scroll steps when the button is pressed for a long time. 
        /// Expressed as a <see cref="TimeSpan"/>.
        /// </summary>
        public TimeSpan ScrollRepeatDelay
        {
            get { return (TimeSpan)this.GetValue(ScrollRepeatDelayProperty); }
            set { this.SetValue(ScrollRepeatDelayProperty, value); }
        }

        private bool ScrollRequired
        {
            // With no PART_ScrollViewer this is false, so UpdateScrollFlags sets both CanScrollUp
            // and CanScrollDown to false whatever IsTop and IsBottom return.
            get { return this.scrollViewer != null ? this.scrollViewer.IsVerticalScrollAvailable() : false; }
        }

        /// <summary>
        /// Called when the template has been applied. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Direct casts: a missing part yields null, but a part of the wrong type throws
            // InvalidCastException here.
            this.scrollUpElement = (UIElement)this.GetTemplateChild("PART_ScrollUpElement");
            this.scrollDownElement = (UIElement)this.GetTemplateChild("PART_ScrollDownElement");
            this.scrollViewer = (ScrollViewer)this.GetTemplateChild("PART_ScrollViewer");

            // Without the viewer nothing is wired, so the scroll parts never start a timer and
            // both flags keep their last values.
            if (this.scrollViewer == null)
                return;

            // Both the scrollbar appearing or disappearing and any change of offset can change
            // which directions are still possible.
            this.scrollViewer.AddValueChanged(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, this.OnComputedVSBVisibilityChanged);
            this.scrollViewer.AddValueChanged(ScrollViewer.VerticalOffsetProperty, this.OnUpdateScrollFlags);

            // Computes the initial flags, since no change notification has fired yet.
            this.UpdateScrollFlags();
            // Wired only after the null check above, so the timer's scrollAction always receives a
            // non-null viewer.
            this.InitScrollElement(this.scrollUpElement, viewer => viewer.LineUp());
            this.InitScrollElement(this.scrollDownElement, viewer => viewer.LineDown());
        }

        private void OnComputedVSBVisibilityChanged(object sender, PropertyChangedEventArgsEx propertyChangedEventArgsEx)
        {
            this.UpdateScrollFlags();
        }

        /// <summary>
        /// Scroll to the top
        /// </summary>
        public void ResetScroll()
        {
            if (this.scrollViewer != null)
                this.scrollViewer.ScrollToTop();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// called when a property has been changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void InitScrollElement(UIElement element, Action<ScrollViewer> scrollAction)
        {
            if (element == null)
                return;
            // Each enter replaces any running timer; the captured action fixes the scroll
            // direction for that part.
            element.MouseEnter += (sender, args) => this.StartTimer(scrollAction);
            element.MouseLeave += (sender, args) => this.StopTimer();
        }

        private void OnUpdateScrollFlags(object sender, PropertyChangedEventArgsEx propertyChangedEventArgsEx)
        {
            this.UpdateScrollFlags();
        }

        private void StartTimer(Action<ScrollViewer> scrollAction)
        {
            this.StopTimer();
            // The delay is read once here, so a change to ScrollRepeatDelay applies from the next
            // hover; the 40 ms default gives about 25 line steps per second.
            this.scrollTimer = new DispatcherTimer {Interval = this.ScrollRepeatDelay};
            this.scrollTimer.Tick += (sender, args) =>
                                     {
                                         // Trace: the first tick scrolls and sets the flag; the
                                         // offset change runs UpdateScrollFlags and clears it; at
                                         // the end of the range the scroll moves nothing, the flag
                                         // stays set, and the next tick stops the timer, though
                                         // that tick still runs its own scroll action below.
                                         if (this.queryStopTimer) this.StopTimer();
                                         scrollAction(this.scrollViewer);
                                         this.queryStopTimer = true;
                                     };
            // Starts with the flag clear so the first tick cannot stop the timer.
            this.queryStopTimer = false;
            this.scrollTimer.Start();
        }

        private void StopTimer()
        {
            if (this.scrollTimer == null) return;
            this.scrollTimer.Stop();
            this.scrollTimer = null;
        }

        private void UpdateScrollFlags()
        {
            // Clearing here tells a running timer that its last scroll had an effect.
            this.queryStopTimer = false;
            this.CanScrollUp = this.ScrollRequired && !this.IsTop;
            this.CanScrollDown = this.ScrollRequired && !this.IsBottom;
        }
    }
}
