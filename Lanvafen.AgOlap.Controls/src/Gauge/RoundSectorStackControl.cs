/*
 * Lays a collection of RoundSector items end to end along the control's sweep, with one
 * RoundSectorControl per item inside the template panel named sectorHost. Each item's share of
 * SweepAngle is proportional to its Length divided by the sum of all lengths. The control listens
 * to the collection and to every item's LengthChanged. Adding, removing or resetting items
 * rebuilds all child controls, while length, range or sweep changes only recompute start and sweep
 * angles through UpdateSectors, which reaches each item's control through the item-to-control
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using garsaNex.Core;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class RoundSectorStackControl : SweepRangeControl
    {
        public static readonly DependencyProperty SectorsProperty = DependencyProperty.Register("Sectors",
            typeof(RoundSectorCollection), typeof(RoundSectorStackControl), new PropertyMetadata(null,
                OnSectorsPropertyChanged));

        public static readonly DependencyProperty SectorUnitsProperty = DependencyProperty.Register("SectorUnits",
            typeof(SectorUnits), typeof(RoundSectorStackControl), new PropertyMetadata(SectorUnits.Absolute,
                UpdateSectors));

        /// <summary>
        /// Filled only by BuildSectors, which clears it first; if the same sector appears twice,
        /// the later control replaces the earlier one here and only that one receives angles.
        /// </summary>
        private readonly Dictionary<RoundSector, RoundSectorControl> _sector2Control;
        private Panel _sectorHost;


        public RoundSectorStackControl()
        {
            _sector2Control = new Dictionary<RoundSector, RoundSectorControl>();
            DefaultStyleKey = typeof(RoundSectorStackControl);
        }

        public SectorUnits SectorUnits
        {
            get { return (SectorUnits)GetValue(SectorUnitsProperty); }
            set { SetValue(SectorUnitsProperty, value); }
        }

        /// <summary>
        /// Reads the property without the lazy creation the public Sectors getter performs, so
        /// internal code never creates a collection as a side effect.
        /// </summary>
        private RoundSectorCollection ActualSectors
        {
            get { return (RoundSectorCollection)GetValue(SectorsProperty); }
        }
        
        public RoundSectorCollection Sectors
        {
            get
            {
                var sectors = (RoundSectorCollection)GetValue(SectorsProperty);
                if (sectors == null)
                {
                    // Creating the collection through SetValue fires OnSectorsPropertyChanged,
                    // which hooks up the collection handlers.
                    sectors = new RoundSectorCollection();
                    SetValue(SectorsProperty, sectors);
                }

                return sectors;
            }
            set { SetValue(SectorsProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _sectorHost = (Panel)GetTemplateChild("sectorHost");

            BuildSectors();
        }

        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();

            UpdateSectors();
        }

        protected override void OnSweepOptionPropertyChanged()
        {
            base.OnSweepOptionPropertyChanged();

            UpdateSectors();
        }


        private void BuildSectors()
        {
            // Needs both the template panel and a collection; OnApplyTemplate calls this again
            // once the panel exists.
            if (_sectorHost == null || ActualSectors == null)
                return;

            _sectorHost.Children.Clear();
            _sector2Control.Clear();

            foreach (var sector in ActualSectors)
            {
                // SweepDirection is copied once when the control is made; StartAngle and
                // SweepAngle are set afterwards by UpdateSectors.
                var control = new RoundSectorControl
                {
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    SweepDirection = SweepDirection,
                    Sector = sector
                };

                _sector2Control[sector] = control;
                _sectorHost.Children.Add(control);
            }

            UpdateSectors();
        }

        private void OnSectorsChanged(RoundSectorCollection oldSectors, RoundSectorCollection newSectors)
        {
            // Handlers move from the old collection and its items to the new ones, so a replaced
            // collection no longer drives this control.
            if (oldSectors != null)
            {
                (oldSectors).CollectionChanged -= OnGaugeSectorCollectionChanged;
                foreach (var gaugeSector in oldSectors)
                    gaugeSector.LengthChanged -= OnSectorLengthChanged;
            }

            if (newSectors != null)
            {
                (newSectors).CollectionChanged += OnGaugeSectorCollectionChanged;
                foreach (var gaugeSector in newSectors)
                    gaugeSector.LengthChanged += OnSectorLengthChanged;
            }

            BuildSectors();
        }

        private static void OnSectorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundSectorStackControl)d;

            c.OnSectorsChanged((RoundSectorCollection)e.OldValue, (RoundSectorCollection)e.NewValue);
        }

        private static void UpdateSectors(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundSectorStackControl)d;
            c.UpdateSectors();
        }

        private void UpdateSectors()
        {
            var sectors = ActualSectors;
            if (sectors == null)
                return;

            var arcStartAngle = StartAngle;
            var totalLength = sectors.Sum(s => s.Length);
            // Returning on a near-zero total avoids dividing by it, and the controls then keep
            // their previous angles.
            if (totalLength.IsCloseTo(0, 4))
                return;
            // Example: SweepAngle 270, StartAngle 225 and lengths 1 and 2 give a multiplier of 90,
            // so the first sector starts at 225 sweeping 90 and the second starts at 135 sweeping
            // 180.
            var multiplier = SweepAngle / totalLength;

            foreach (var sector in sectors)
            {
                var arcSweepAngle = multiplier * sector.Length;

                RoundSectorControl control;
                if (_sector2Control.TryGetValue(sector, out control))
                {
                    control.StartAngle = arcStartAngle;
                    control.SweepAngle = arcSweepAngle;
                }

                // Subtracting the sweep makes the next sector start where this one ends, because
                // RoundSectorControl draws from −StartAngle towards −StartAngle + SweepAngle.
                arcStartAngle = arcStartAngle - arcSweepAngle;
            }
        }

        private void OnGaugeSectorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Length subscriptions are maintained here and the controls are rebuilt on every
            // change of the collection.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RoundSector gaugeSector in e.NewItems)
                        gaugeSector.LengthChanged += OnSectorLengthChanged;
                    BuildSectors();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (RoundSector gaugeSector in e.OldItems)
                        gaugeSector.LengthChanged -= OnSectorLengthChanged;
                    BuildSectors();
                    break;
                // Other actions, such as Reset, only rebuild the controls without changing length
                // subscriptions.
                default:
                    BuildSectors();
                    break;
            }
        }

        private void OnSectorLengthChanged(object sender, EventArgs eventArgs)
        {
            UpdateSectors();
        }
    }
}
