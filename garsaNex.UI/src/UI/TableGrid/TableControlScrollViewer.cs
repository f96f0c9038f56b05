/*
 * A templated WPF control hosts a TableControl in a content presenter and drives two template
 * scroll bars from it. Extent and viewport sizes are read live from the hosted table, and the
 * scrollable range is extent minus viewport. Assigning TableControl subscribes to four of the
 * table's size properties; each change re-raises PropertyChanged for the derived values and
 * resyncs the bars' Maximum and ViewportSize. The presenter's measured size is written back into
 * the table as its viewport. Offsets are bound two-way to the table, so dragging a bar or setting
 * an offset here scrolls the table.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Converters;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.TableGrid
{
    [ContentProperty("TableControl")]
    public class TableControlScrollViewer : Control, INotifyPropertyChanged
    {

        #region Constructors

        public TableControlScrollViewer()
        {
            DefaultStyleKey = typeof (TableControlScrollViewer);

            // The path runs through TableControl, so these offset bindings follow whichever table
            // is currently assigned.
            SetBinding(HorizontalOffsetProperty, new Binding("TableControl.HorizontalOffset") { Source = this, Mode = BindingMode.TwoWay });
            SetBinding(VerticalOffsetProperty, new Binding("TableControl.VerticalOffset") { Source = this, Mode = BindingMode.TwoWay });

        }

        #endregion

        #region Properties


        public double ExtentHeight
        {
            // Return is given 0D as the value to use in place of a table height.
            get { return TableControl.Return(t => t.ActualTableHeight, 0D); }
        }

        public double ExtentWidth
        {
            get { return TableControl.Return(t => t.ActualTableWidth, 0D); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double ScrollableHeight
        {
            // Example: extent 1000 and viewport 300 give 700. A viewport of 300 over an extent of
            // 200 gives -100, because nothing here clamps the result.
            get { return ExtentHeight - ViewportHeight; }
        }

        public double ScrollableWidth
        {
            get { return ExtentWidth - ViewportWidth; }
        }

        public TableControl TableControl
        {
            get { return (TableControl)GetValue(TableControlProperty); }
            set { SetValue(TableControlProperty, value); }
        }

    
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        public double ViewportHeight
        {
            get { return TableControl.Return(t => t.ViewportHeight, 0D); }
        }

        public double ViewportWidth
        {
            get { return TableControl.Return(t => t.ViewportWidth, 0D); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The template must contain parts named TableControlPresenter, HorizontalScrollBar and
        /// VerticalScrollBar. The casts and the calls that follow assume each one exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _tableControlPresenter =
                (ContentPresenter)GetTemplateChild("TableControlPresenter");

            _horizontalScrollBar =
                (ScrollBar)GetTemplateChild("HorizontalScrollBar");

            _verticalScrollBar =
                (ScrollBar)GetTemplateChild("VerticalScrollBar");

            // These bindings set no Source, so the TableControl path resolves against the scroll
            // bar's inherited DataContext. MathRoundConverter sits between the bar value and the
            // table offset.
            _horizontalScrollBar.SetBinding(RangeBase.ValueProperty, new Binding("TableControl.HorizontalOffset") { Mode = BindingMode.TwoWay, Converter = ValueConverters.MathRoundConverter });
            _verticalScrollBar.SetBinding(RangeBase.ValueProperty, new Binding("TableControl.VerticalOffset") { Mode = BindingMode.TwoWay, Converter = ValueConverters.MathRoundConverter });

            // From here on, every resize of the presenter is pushed into the table's viewport.
            _tableControlPresenter.SizeChanged += TableControlPresenterOnSizeChanged;
        }

        /// <summary>
        /// CallerMemberName lets a subclass call this from a property setter without passing the
        /// property name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            RaiseOnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Subscribes by property name to the four table values that feed the extent and viewport.
        /// DetachTableControl must remove exactly the same pairs so that a replaced table stops
        /// calling into this viewer.
        /// </summary>
        private void AttachTableControl(TableControl tableControl)
        {
            tableControl.AddValueChanged("ActualTableHeight", OnTableActualHeightChanged);
            tableControl.AddValueChanged("ActualTableWidth", OnTableActualWidthChanged);
            tableControl.AddValueChanged("ViewportHeight", OnTableViewportHeightChanged);
            tableControl.AddValueChanged("ViewportWidth", OnTableViewportWidthChanged);

        }

        private void DetachTableControl(TableControl tableControl)
        {
            tableControl.RemoveValueChanged("ActualTableHeight", OnTableActualHeightChanged);
            tableControl.RemoveValueChanged("ActualTableWidth", OnTableActualWidthChanged);
            tableControl.RemoveValueChanged("ViewportHeight", OnTableViewportHeightChanged);
            tableControl.RemoveValueChanged("ViewportWidth", OnTableViewportWidthChanged);
        }

        /// <summary>
        /// A change in table height alters the extent and the scrollable range but not the
        /// viewport, so only those two are raised.
        /// </summary>
        private void OnTableActualHeightChanged(object sender, PropertyChangedEventArgsEx e)
        {
            RaiseOnPropertyChanged("ExtentHeight");
            RaiseOnPropertyChanged("ScrollableHeight");
            UpdateScrollBars();
        }

        private void OnTableActualWidthChanged(object sender, PropertyChangedEventArgsEx e)
        {
            RaiseOnPropertyChanged("ExtentWidth");
            RaiseOnPropertyChanged("ScrollableWidth");
            UpdateScrollBars();
        }

        /// <summary>
        /// The old table is detached before the new one is attached. All six derived values are
        /// then raised, because every one of them may differ for the new table.
        /// </summary>
        private void OnTableControlChanged(TableControl oldTableControl, TableControl newTableControl)
        {
            oldTableControl.Do(DetachTableControl);
            newTableControl.Do(AttachTableControl);

            RaiseOnPropertyChanged("ExtentHeight");
            RaiseOnPropertyChanged("ViewportHeight");
            RaiseOnPropertyChanged("ScrollableHeight");

            RaiseOnPropertyChanged("ExtentWidth");
            RaiseOnPropertyChanged("ViewportWidth");
            RaiseOnPropertyChanged("ScrollableWidth");

            UpdateScrollBars();
        }

        private void OnTableViewportHeightChanged(object sender, PropertyChangedEventArgsEx e)
        {
            RaiseOnPropertyChanged("ViewportHeight");
            RaiseOnPropertyChanged("ScrollableHeight");
            UpdateScrollBars();
        }

        private void OnTableViewportWidthChanged(object sender, PropertyChangedEventArgsEx e)
        {
            RaiseOnPropertyChanged("ViewportWidth");
            RaiseOnPropertyChanged("ScrollableWidth");
            UpdateScrollBars();
        }

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null check and the
        /// call cannot make the call hit null.
        /// </summary>
        private void RaiseOnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The null checks cover calls made before the template is applied, such as a TableControl
        /// set in XAML. Example: extent 1000 and viewport 300 set Maximum to 700 and ViewportSize
        /// to 300.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.Maximum = ScrollableWidth;
                _horizontalScrollBar.ViewportSize = ViewportWidth;
            }

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.Maximum = ScrollableHeight;
                _verticalScrollBar.ViewportSize = ViewportHeight;
            }
        }

        /// <summary>
        /// Writing the viewport into the table may fire the subscribed viewport handlers. Those
        /// handlers also update the bars, and the direct call below updates them regardless.
        /// </summary>
        private void TableControlPresenterOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            if (TableControl == null) return;

            TableControl.ViewportHeight = _tableControlPresenter.ActualHeight;
            TableControl.ViewportWidth = _tableControlPresenter.ActualWidth;


            UpdateScrollBars();
        }

        #endregion

        #region Members

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The registration callback hands the old and new values to OnTableControlChanged, which
        /// moves the size subscriptions between tables.
        /// </summary>
        public static readonly DependencyProperty TableControlProperty =
            DependencyPropertyManager.Register("TableControl", typeof(TableControl), typeof(TableControlScrollViewer), new PropertyMetadata(null, DP.Callback<TableControlScrollViewer, TableControl>((t, o, n) => t.OnTableControlChanged(o, n))));

        /// <summary>
        /// Defaults to 0. The constructor binds it two-way to the table's HorizontalOffset.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyPropertyManager.Register("HorizontalOffset", typeof(double), typeof(TableControlScrollViewer), new PropertyMetadata(0D));

        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyPropertyManager.Register("VerticalOffset", typeof(double), typeof(TableControlScrollViewer), new PropertyMetadata(0D));

        /// <summary>
        /// These three fields stay null until OnApplyTemplate runs.
        /// </summary>
        private ScrollBar _horizontalScrollBar;
        private ContentPresenter _tableControlPresenter;
        private ScrollBar _verticalScrollBar;

        #endregion
    }
}
