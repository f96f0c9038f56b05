/*
 * Draws one ring-shaped sector of a round gauge as a single closed path inside the template part
 * named arcPath. The geometry is built around the origin and shifted to the control's centre by a
 * shared TranslateTransform, which the SizeChanged handler keeps at half the actual size. BuildArc
 * recomputes the path from Radius, Thickness, StartAngle, SweepAngle and SweepDirection. It runs
 * after the template is applied, on radius or sweep changes reported by the base class, and on
 * Thickness changes. Fill, Stroke, StrokeThickness and Thickness can be driven from a RoundSector
 * item through the bindings that the Sector property sets up.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using garsaNex.Core;



namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class RoundSectorControl : RoundSweepControl
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush),
            typeof(RoundSectorControl), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
            typeof(RoundSectorControl), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness",
            typeof(double), typeof(RoundSectorControl), new PropertyMetadata(0D));

        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness",
            typeof(double), typeof(RoundSectorControl), new PropertyMetadata(1D, OnThicknessPropertyChanged));

        /// <summary>
        /// One instance is reused by every geometry BuildArc creates, so a resize recentres the
        /// drawn arc by updating X and Y without building a new path.
        /// </summary>
        private readonly TranslateTransform transform;
        private Path arcPath;

        private RoundSector sector;


        public RoundSectorControl()
        {
            transform = new TranslateTransform();
            DefaultStyleKey = typeof(RoundSectorControl);

            SizeChanged += (sender, args) =>
                {
                    transform.X = ActualWidth / 2;
                    transform.Y = ActualHeight / 2;
                };
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Assigning a sector replaces any earlier bindings: ClearValue drops the old sector's
        /// bindings first, then the four properties are bound to the new sector's properties of the
        /// same name. Assigning null leaves them at their defaults.
        /// </summary>
        internal RoundSector Sector
        {
            get { return sector; }
            set
            {
                if (sector != null)
                {
                    ClearValue(ThicknessProperty);
                    ClearValue(FillProperty);
                    ClearValue(StrokeProperty);
                    ClearValue(StrokeThicknessProperty);
                }

                sector = value;

                if (sector != null)
                {
                    SetBinding(ThicknessProperty, new Binding { Path = new PropertyPath("Thickness"), Source = sector });
                    SetBinding(FillProperty, new Binding { Path = new PropertyPath("Fill"), Source = sector });
                    SetBinding(StrokeProperty, new Binding { Path = new PropertyPath("Stroke"), Source = sector });
                    SetBinding(StrokeThicknessProperty, new Binding { Path = new PropertyPath("StrokeThickness"), Source = sector });
                }
            }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The path part is fetched and drawn into right away, because properties set before
            // the template existed could not be drawn then.
            arcPath = (Path)GetTemplateChild("arcPath");

            BuildArc();
        }

        protected override void OnRadiusChanged()
        {
            base.OnRadiusChanged();

            BuildArc();
        }

        protected override void OnSweepOptionPropertyChanged()
        {
            base.OnSweepOptionPropertyChanged();

            BuildArc();
        }

        public override double Radius
        {
            get
            {
                // The radius fits inside the smaller side after reserving StrokeThickness on each
                // edge, clamped so it never goes negative, then scaled by RadiusScale. Example:
                // 200×150 with stroke 5 and RadiusScale 1 gives w = 140 and a radius of 70.
                var w = Math.Min(ActualWidth, ActualHeight);
                w = DoubleUtil.MinMaxConstraint(w - 2 * StrokeThickness, 0, w);
                return RadiusScale * w / 2;
            }
        }

        private void BuildArc()
        {
            // Until OnApplyTemplate has found the path there is nothing to draw into, so earlier
            // calls do nothing.
            if (arcPath == null)
                return;

            var figure = new PathFigure();
            // The ring runs from Radius − Thickness (arcSize) out to Radius (outerArcRadius).
            // Example: Radius 100 and Thickness 20 give innerArcRadius 90, outerArcRadius 100 and
            // arcSize 80; arcSize is floored at 0 when Thickness exceeds Radius.
            var innerArcRadius = Radius - Thickness / 2;
            var arcThickness = Thickness;
            var outerArcRadius = innerArcRadius + arcThickness / 2;

            var arcSize = Math.Max(innerArcRadius - arcThickness / 2, 0);

            // The angle is negated because screen Y grows downward, so a positive StartAngle ends
            // up measured counterclockwise on screen.
            var arcStartAngle = -StartAngle;
            var arcSweepAngle = SweepAngle;

            // An ArcSegment cannot otherwise tell which of the two possible arcs between its end
            // points is meant; sweeps over 180 degrees need the large one.
            var isArcLarge = Math.Abs(arcSweepAngle) > 180;

            var arcStartPoint = ComputeCartesianCoordinate(arcStartAngle, arcSize);
            var arcEndPoint = ComputeCartesianCoordinate(arcStartAngle + arcSweepAngle, arcSize);
            var arcEndPointInner = ComputeCartesianCoordinate(arcStartAngle + arcSweepAngle, outerArcRadius);
            var arcStartPointInner = ComputeCartesianCoordinate(arcStartAngle, outerArcRadius);

            // Data points
            
            figure.StartPoint = arcStartPoint;
            // Path order: the inner arc goes from the start angle to the end angle in
            // SweepDirection, a line runs out to the outer radius, the outer arc comes back in the
            // opposite direction, and a line runs in to the start, closing the ring sector.
            figure.IsClosed = true;
            figure.Segments.Add(new ArcSegment
            {
                Point = arcEndPoint,
                IsLargeArc = isArcLarge,
                Size = new Size(arcSize, arcSize),
                SweepDirection = SweepDirection
            });
            figure.Segments.Add(new LineSegment { Point = arcEndPointInner });
            figure.Segments.Add(new ArcSegment
            {
                Point = arcStartPointInner,
                IsLargeArc = isArcLarge,
                Size = new Size(outerArcRadius, outerArcRadius),
                SweepDirection = SweepDirection == SweepDirection.Clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise
            });
            figure.Segments.Add(new LineSegment { Point = arcStartPoint });

            // Geometry and draw
            var arcGeometry = new PathGeometry
            {
                Transform = transform
            };
            arcGeometry.Figures.Add(figure);
            // These two figures have no segments, so they add no drawn area to the geometry.
            arcGeometry.Figures.Add(new PathFigure
            {
                StartPoint = new Point(),
                IsClosed = true,
            });
            arcGeometry.Figures.Add(new PathFigure
            {
                StartPoint = new Point(ActualWidth, ActualHeight),
                IsClosed = true
            });
            arcGeometry.FillRule = FillRule.Nonzero;

            arcPath.Data = arcGeometry;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e); 
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = base.MeasureOverride(availableSize);
            return size;
        }

        private static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // convert to radians
            var angleInRadius = (Math.PI / 180.0) * angle;

            var x = radius * Math.Cos(angleInRadius);
            var y = radius * Math.Sin(angleInRadius);

            return new Point(x, y);
        }

        private static void OnThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Of the four bound properties only Thickness has a change callback; it rebuilds the
            // path because the ring's inner edge depends on it.
            var c = (RoundSectorControl)d;

            c.BuildArc();
        }
    }
}
