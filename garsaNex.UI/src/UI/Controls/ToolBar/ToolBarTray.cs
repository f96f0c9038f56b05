/*
 * Arranges toolbars into bands. Toolbars with the same Band share a FlexStackPanel, ordered by
 * BandIndex, and each band gets an auto-sized row (Horizontal) or column (Vertical) in the
 * template's ToolBarHost grid. A toolbar is attached (tray reference set, Band and BandIndex
 * watched) only while a host grid exists. Collection events and OnApplyTemplate attach and detach
 * toolbars. Changes to membership, band values or Orientation only mark the bands dirty and
 * invalidate measure, and the next MeasureOverride rebuilds every band in one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using garsaNex.Core.Collections;
using garsaNex.Core.Extensions;
using garsaNex.UI.Panels;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// Lets XAML children of the tray go straight into the ToolBars collection.
    /// </summary>
    [ContentProperty("ToolBars")]
    public class ToolBarTray : Control
    {
        /// <summary>
        /// Tracks the panels currently in the host so BuildBands can empty them before discarding
        /// them.
        /// </summary>
        private readonly List<FlexStackPanel> _bands = new List<FlexStackPanel>();
        /// <summary>
        /// Set by InvalidateBands and cleared by BuildBands, so several changes before one measure
        /// cause only one rebuild.
        /// </summary>
        private bool _isBandsDirty;
        private readonly ToolBarCollection _toolBars = new ToolBarCollection();
        /// <summary>
        /// Null until a template supplies an element named ToolBarHost. Attaching and rebuilding
        /// are skipped while it is null.
        /// </summary>
        private Grid _toolBarHost;

        public ToolBarTray()
        {
            DefaultStyleKey = typeof(ToolBarTray);
            // Subscribing here catches toolbars added before any template. Those are skipped by
            // the handlers and attached later in OnApplyTemplate.
            _toolBars.ItemAdded += OnToolBarAdded;
            _toolBars.ItemRemoved += OnToolBarRemoved;
        }

        public Orientation Orientation
        {
            get
            {
                return (Orientation) GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        public CollectionBase<ToolBar> ToolBars
        {
            get
            {
                return _toolBars;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // When a template is re-applied, every toolbar is detached first, so the attach loop
            // below starts from the same state as on the first application.
            if (_toolBarHost != null)
            {
                foreach (var toolBar in _toolBars)
                {
                    RemoveToolBar(toolBar);
                }
            }
            // A missing part gives null. A part that is not a Grid makes this cast throw.
            _toolBarHost = (Grid)GetTemplateChild("ToolBarHost");
            if (_toolBarHost != null)
            {
                foreach (var toolBar in _toolBars)
                {
                    AddToolBar(toolBar);
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Building needs the host to write into, and the dirty flag keeps ordinary measure
            // passes from rebuilding.
            if (_isBandsDirty && _toolBarHost != null)
            {
                BuildBands();
            }
            return base.MeasureOverride(availableSize);
        }

        private void AddToolBar(ToolBar toolBar)
        {
            toolBar.ToolBarTray = this;
            toolBar.AddValueChanged(ToolBar.BandProperty, OnToolBarBandChanged);
            toolBar.AddValueChanged(ToolBar.BandIndexProperty, OnToolBarBandIndexChanged);
            InvalidateBands();
        }

        private void BuildBands()
        {
            // Toolbars are removed from the old panels first, since a WPF element can have only
            // one visual parent and must be free before it joins a new band.
            foreach (var band in _bands)
            {
                band.Children.Clear();
            }
            _bands.Clear();
            _toolBarHost.Children.Clear();
            _toolBarHost.RowDefinitions.Clear();
            _toolBarHost.ColumnDefinitions.Clear();
            // GroupBy yields bands in the order their Band value first appears. For example, Band
            // values 2, 0, 2 put band 2 in row 0 and band 0 in row 1.
            foreach (var bandGroup in _toolBars.GroupBy(t => t.Band))
            {
                FlexStackPanel band = new FlexStackPanel
                {
                    StretchDirection = garsaNex.UI.Panels.StretchDirection.DownOnly,
                    IsOverflowEnabled = false
                };
                // OrderBy is stable, so toolbars with equal BandIndex keep their order from
                // ToolBars.
                band.Children.AddRange(bandGroup.OrderBy(t => t.BandIndex));
                switch (Orientation)
                {
                    case Orientation.Vertical:
                        // Using the current count as the index places the first band in column 0,
                        // the second in column 1, and so on.
                        Grid.SetColumn(band, _toolBarHost.ColumnDefinitions.Count);
                        _toolBarHost.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        });
                        break;
                    case Orientation.Horizontal:
                        Grid.SetRow(band, _toolBarHost.RowDefinitions.Count);
                        _toolBarHost.RowDefinitions.Add(new RowDefinition
                        {
                            Height = GridLength.Auto
                        });
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _bands.Add(band);
                _toolBarHost.Children.Add(band);
            }
            _isBandsDirty = false;
        }

        private void InvalidateBands()
        {
            _isBandsDirty = true;
            InvalidateMeasure();
        }

        private void OnToolBarBandChanged(object sender, PropertyChangedEventArgsEx e)
        {
            InvalidateBands();
        }

        private void OnToolBarBandIndexChanged(object sender, PropertyChangedEventArgsEx e)
        {
            InvalidateBands();
        }

        /// <summary>
        /// Undoes AddToolBar: clears the tray reference and stops watching Band and BandIndex.
        /// </summary>
        private void RemoveToolBar(ToolBar toolBar)
        {
            toolBar.ToolBarTray = null;
            toolBar.RemoveValueChanged(ToolBar.BandProperty, OnToolBarBandChanged);
            toolBar.RemoveValueChanged(ToolBar.BandIndexProperty, OnToolBarBandIndexChanged);
            InvalidateBands();
        }

        private void OnToolBarAdded(ToolBar toolBar)
        {
            // Without a host the toolbar stays unattached until OnApplyTemplate attaches it.
            if (_toolBarHost == null)
            {
                return;
            }
            AddToolBar(toolBar);
        }

        private void OnToolBarRemoved(ToolBar toolBar)
        {
            if (_toolBarHost == null)
            {
                return;
            }
            RemoveToolBar(toolBar);
        }
        public static readonly DependencyProperty OrientationProperty =
            DependencyPropertyManager.Register(
                "Orientation",
                typeof (Orientation),
                typeof (ToolBarTray),
                new PropertyMetadata(Orientation.Horizontal, DP.Callback<ToolBarTray>(t => t.InvalidateBands)));

        /// <summary>
        /// Private subclass whose ItemAdded and ItemRemoved events are wired up in the constructor.
        /// </summary>
        private class ToolBarCollection : EventCollection<ToolBar>
        {
        }
    }
}
