/*
 * Shows its content in a popup that it creates and owns, with the bar itself as the popup's child.
 * IsOpen is the one switch. Its change callback opens or closes the popup, starts the opening
 * animations and raises IsOpenChanged. A popup closed by an outside click writes false back to
 * IsOpen, so the same path runs and the event fires either way. The look comes from a template
 * built in code: an upward triangle stacked over a bordered content presenter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A panel shown in its own popup while IsOpen, at Placement relative to PlacementTarget (which
    /// the control hosting it sets), with an arrow at its top towards the target. A click outside
    /// it closes it. It fades in and slides down as it opens, unless those animations are turned
    /// off.
    /// </summary>
    public class DropDownBar : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDownBar),
            new PropertyMetadata(false, (d, e) => ((DropDownBar)d).OnIsOpenChanged()));

        public static readonly DependencyProperty ShowArrowProperty = DependencyProperty.Register("ShowArrow", typeof(bool), typeof(DropDownBar),
            new PropertyMetadata(true));

        /// <summary>
        /// Created once in the constructor and never replaced, so PlacementTarget and Placement
        /// read and write its values directly; placement starts as below the target.
        /// </summary>
        private readonly Popup _popup;
        /// <summary>
        /// Serves as the bar's RenderTransform. Only its Y offset is animated, from 8 pixels above
        /// the bar's place down to rest.
        /// </summary>
        private readonly TranslateTransform _offset = new TranslateTransform();

        public DropDownBar()
        {
            AllowMotionAnimation = true;
            AllowOpacityAnimation = true;
            Background = Brushes.White;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            RenderTransform = _offset;
            Template = CreateTemplate();
            _popup = new Popup { Child = this, StaysOpen = false, AllowsTransparency = true, Placement = PlacementMode.Bottom };
            // An outside click closes the popup and this sets IsOpen to false, so OnIsOpenChanged
            // runs and IsOpenChanged fires for that close too. When IsOpen itself closed the
            // popup, the value is already false and nothing more happens.
            _popup.Closed += (sender, e) => IsOpen = false;
        }

        public event EventHandler IsOpenChanged;

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }

        /// <summary>
        /// Both flags are read only when the bar opens, so a change takes effect from the next
        /// opening.
        /// </summary>
        public bool AllowMotionAnimation { get; set; }

        public bool AllowOpacityAnimation { get; set; }

        public UIElement PlacementTarget
        {
            get { return _popup.PlacementTarget; }
            set { _popup.PlacementTarget = value; }
        }

        public PlacementMode Placement
        {
            get { return _popup.Placement; }
            set { _popup.Placement = value; }
        }

        /// <summary>
        /// Runs on every change of IsOpen, opening or closing, and keeps the popup in step with it.
        /// </summary>
        protected virtual void OnIsOpenChanged()
        {
            _popup.IsOpen = IsOpen;
            if (IsOpen)
            {
                var duration = new Duration(TimeSpan.FromMilliseconds(150));
                // A null animation removes one left from the last opening.
                BeginAnimation(OpacityProperty, AllowOpacityAnimation ? new DoubleAnimation(0, 1, duration) : null);
                // With both animations on, over 150 ms the opacity goes from 0 to 1 and the bar
                // slides from 8 px above down to its place.
                _offset.BeginAnimation(TranslateTransform.YProperty, AllowMotionAnimation ? new DoubleAnimation(-8, 0, duration) : null);
            }
            var handler = IsOpenChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The arrow over a border that holds the content; the arrow shows while ShowArrow is set.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var arrow = new FrameworkElementFactory(typeof(Path));
            // A triangle 12 wide and 6 tall with its point up, filled with the border brush and
            // set 8 px in from the left edge.
            arrow.SetValue(Path.DataProperty, Geometry.Parse("M 0,6 L 6,0 L 12,6 Z"));
            arrow.SetValue(Shape.FillProperty, new TemplateBindingExtension(BorderBrushProperty));
            arrow.SetValue(MarginProperty, new Thickness(8, 0, 0, 0));
            arrow.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            arrow.SetBinding(VisibilityProperty, new Binding("ShowArrow")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            // The arrow sits directly on top of the border. A collapsed arrow takes no room, so
            // the border moves up to the panel's top.
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.AppendChild(arrow);
            panel.AppendChild(border);
            return new ControlTemplate(typeof(DropDownBar)) { VisualTree = panel };
        }
    }
}
