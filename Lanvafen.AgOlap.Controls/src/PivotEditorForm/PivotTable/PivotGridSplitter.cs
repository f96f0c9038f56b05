/*
 * Runs an interactive drag of a grid splitter and reports the final distance moved. StartResizing
 * stores the allowed delta bounds, captures the mouse, records the start point and begins
 * following MouseXm.MouseMove. Each move shifts the control through a TranslateTransform placed on
 * top of BaseOffset, along one axis only. On left-button release the constrained delta goes out
 * through ResizeCompleted, after which the transform is cleared and the move subscription is
 * removed. Only the X movement counts for Vertical orientation, and only the Y movement counts for
 * Horizontal.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.Core;
using garsaNex.XamlCore.Input;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridSplitterResizeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Distance in pixels along the splitter's drag axis, already passed through the bounds
        /// from StartResizing.
        /// </summary>
        public readonly double Delta;

        public PivotGridSplitterResizeCompletedEventArgs(double delta)
        {
            Delta = delta;
        }
    }

    public class PivotGridSplitter : Control, INotifyPropertyChanged
    {
        public event EventHandler<PivotGridSplitterResizeCompletedEventArgs> ResizeCompleted;

        protected virtual void OnResizeCompleted(PivotGridSplitterResizeCompletedEventArgs e)
        {
            var handler = ResizeCompleted;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Vertical is the default, so a splitter drags sideways unless it is set otherwise.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof (Orientation), typeof (PivotGridSplitter), new PropertyMetadata(Orientation.Vertical));

        readonly TranslateTransform _renderOffset = new TranslateTransform();

        public PivotGridSplitter()
        {
            DefaultStyleKey = typeof(PivotGridSplitter);
            RenderTransform = _renderOffset;
        }

        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int DefinitionIndex { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // The release is only acted on while a resize is running, so a plain click that never
            // called StartResizing raises nothing.
            if (IsResizing)
            {
                ReleaseMouseCapture();

                // For example, dragging a vertical splitter from X=100 to X=130 gives a raw delta
                // of 30, which then goes through MinMaxConstraint with the stored bounds.
                OnResizeCompleted(new PivotGridSplitterResizeCompletedEventArgs(DoubleUtil.MinMaxConstraint(
                                                                                Orientation == Orientation.Vertical
                                                                                    ? (MouseXm.HostPoint.X - _startPoint.X)
                                                                                    :
                                                                                    (MouseXm.HostPoint.Y - _startPoint.Y),
                                                                                _minDelta, _maxDelta)));

                // The transform goes back to (0,0), which drops both the drag delta and
                // BaseOffset.
                ResetRenderOffset();

                MouseXm.MouseMove -= MouseServiceOnMouseMove;
                IsResizing = false;
            }
        }

        bool _isResizing;

        public bool IsResizing
        {
            get { return _isResizing; }
            set
            {
                _isResizing = value;
                OnPropertyChanged("IsResizing");
            }
        }

        Point _baseOffset;

        public Point BaseOffset
        {
            get { return _baseOffset; }
            set
            {
                _baseOffset = value;
                UpdateRenderOffset();
            }
        }

        private void UpdateRenderOffset()
        {
            // The axis the splitter does not move on gets 0, so the preview follows only the drag
            // direction.
            double dx = Orientation == Orientation.Vertical ? MouseXm.HostPoint.X - _startPoint.X : 0;
            double dy = Orientation == Orientation.Horizontal ? MouseXm.HostPoint.Y - _startPoint.Y : 0;

            _renderOffset.X = _baseOffset.X + DoubleUtil.MinMaxConstraint(dx, _minDelta, _maxDelta);
            _renderOffset.Y = _baseOffset.Y + DoubleUtil.MinMaxConstraint(dy, _minDelta, _maxDelta);
        }

        private void ResetRenderOffset()
        {
            _renderOffset.X = 0;
            _renderOffset.Y = 0;
        }

        Point _startPoint;

        double _maxDelta;
        double _minDelta;

        public void StartResizing(double minDelta, double maxDelta)
        {
            _minDelta = minDelta;
            _maxDelta = maxDelta;

            // IsResizing takes the result of CaptureMouse, so if capture fails the later button-up
            // is not handled as the end of a resize.
            IsResizing = CaptureMouse();

            MouseXm.MouseMove += MouseServiceOnMouseMove;

            // The start point must be recorded before UpdateRenderOffset, so the first preview
            // delta is zero.
            _startPoint = MouseXm.HostPoint;

            UpdateRenderOffset();
        }

        void MouseServiceOnMouseMove(object sender, EventArgs eventArgs)
        {
            UpdateRenderOffset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
