/*
 * An abstract control base for sparkline charts that owns five Path shapes for points and markers
 * and one Line for a reference line, and places them into the template's "layoutRoot" panel. In
 * OnApplyTemplate their Stroke, Fill, StrokeThickness and Visibility are bound to this control's
 * dependency properties. Subclasses supply InfoBase, a SparkLineInfoBase that turns the values
 * into points spaced xstep apart and shifted by zeroValue, and builds a mapper from point space
 * into the panel's client box. Setting Values or ZeroValue calls UpdateData. Size changes and
 * marker-visibility changes call UpdateVisuals, whose base version only moves the reference line.
 */
namespace Lanvafen.AgOlap.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using garsaNex.XamlCore;
    using garsaNex.XamlCore.Converters;

	/// <summary>
	/// Subclasses override UpdateData, UpdateVisuals and GetPointsRect, and expose InfoBase; the
	/// shapes are created here and filled in by those overrides.
	/// </summary>
	public abstract class SparkLineBase : Control
	{
        #region свойства
        /// <summary>
        /// CLR wrappers over the dependency properties declared further down. The Brush getters use
        /// "as", so a stored value that is not a Brush reads back as null.
        /// </summary>
        public Brush EndMarkerFill
		{
			get
			{
				return this.GetValue(SparkLineBase.EndMarkerFillProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.EndMarkerFillProperty, value);
			}
		}

		public Brush EndMarkerStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.EndMarkerStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.EndMarkerStrokeProperty, value);
			}
		}

		/// <summary>
		/// The four Is*MarkerVisible flags feed GetMarkerMode, and each change calls
		/// UpdateVisuals(UpdateMode.Markers) through OnMarkerModePropertyChanged.
		/// </summary>
		public bool IsEndMarkerVisible
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.IsEndMarkerVisibleProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.IsEndMarkerVisibleProperty, value);
			}
		}

		public bool IsMaxMarkerVisible
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.IsMaxMarkerVisibleProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.IsMaxMarkerVisibleProperty, value);
			}
		}

		public bool IsMinMarkerVisible
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.IsMinMarkerVisibleProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.IsMinMarkerVisibleProperty, value);
			}
		}

		public bool IsStartMarkerVisible
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.IsStartMarkerVisibleProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.IsStartMarkerVisibleProperty, value);
			}
		}

		public Brush MaxMarkerFill
		{
			get
			{
				return this.GetValue(SparkLineBase.MaxMarkerFillProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.MaxMarkerFillProperty, value);
			}
		}

		public Brush MaxMarkerStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.MaxMarkerStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.MaxMarkerStrokeProperty, value);
			}
		}

		public Brush MinMarkerFill
		{
			get
			{
				return this.GetValue(SparkLineBase.MinMarkerFillProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.MinMarkerFillProperty, value);
			}
		}

		public Brush MinMarkerStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.MinMarkerStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.MinMarkerStrokeProperty, value);
			}
		}

		public Brush NegativePointFill
		{
			get
			{
				return this.GetValue(SparkLineBase.NegativePointFillProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.NegativePointFillProperty, value);
			}
		}

		public Brush NegativePointStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.NegativePointStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.NegativePointStrokeProperty, value);
			}
		}

		public Brush PositivePointFill
		{
			get
			{
				return this.GetValue(SparkLineBase.PositivePointFillProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.PositivePointFillProperty, value);
			}
		}

		public Brush PositivePointStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.PositivePointStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.PositivePointStrokeProperty, value);
			}
		}

		public Brush RefLineStroke
		{
			get
			{
				return this.GetValue(SparkLineBase.RefLineStrokeProperty) as Brush;
			}
			set
			{
				this.SetValue(SparkLineBase.RefLineStrokeProperty, value);
			}
		}

		/// <summary>
		/// Bound to refLineShape's StrokeThickness only; StrokeThickness covers the five Path
		/// shapes.
		/// </summary>
		public double RefLineStrokeThickness
		{
			get
			{
				return (double)this.GetValue(SparkLineBase.RefLineStrokeThicknessProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.RefLineStrokeThicknessProperty, value);
			}
		}

		public bool ShowMarkers
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.ShowMarkersProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.ShowMarkersProperty, value);
			}
		}

		public bool ShowPoints
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.ShowPointsProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.ShowPointsProperty, value);
			}
		}

		public bool ShowRefLine
		{
			get
			{
				return (bool)this.GetValue(SparkLineBase.ShowRefLineProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.ShowRefLineProperty, value);
			}
		}

		public double StrokeThickness
		{
			get
			{
				return (double)this.GetValue(SparkLineBase.StrokeThicknessProperty);
			}
			set
			{
				this.SetValue(SparkLineBase.StrokeThicknessProperty, value);
			}
		}

		/// <summary>
		/// May be null, for example before any data is set. UpdateRefline checks for null and
		/// leaves the line unchanged in that case.
		/// </summary>
		protected abstract SparkLineInfoBase InfoBase { get; }

		/// <summary>
		/// The setter keeps the caller's list reference as it is and calls UpdateData. A later
		/// change made inside the same list is not seen until the property is set again.
		/// </summary>
		public List<double> Values
		{
			get
			{
				return this.values;
			}
			set
			{
				this.values = value;
				this.UpdateData();
			}
		}

		/// <summary>
		/// Value that each data point is measured from: every point's Y becomes value minus
		/// ZeroValue, so the reference line at Y = 0 sits at this level. Setting it also calls
		/// UpdateData.
		/// </summary>
		public double ZeroValue
		{
			get
			{
				return this.zeroValue;
			}
			set
			{
				this.zeroValue = value;
				this.UpdateData();
			}
		}
        #endregion

        /// <summary>
        /// All shapes are created once here and kept for the control's lifetime, so the readonly
        /// fields are never null even before a template is applied.
        /// </summary>
        public SparkLineBase()
		{
			// The style key is the base type, so every derived sparkline looks up the
			// SparkLineBase default style unless it sets its own key.
			this.DefaultStyleKey = typeof(SparkLineBase);
			// Stretch.None keeps the geometry in the coordinates the mapper produces instead of
			// scaling it to the shape's layout slot.
			this.endMarkersPath = new Path
			{
				Stretch = Stretch.None
			};
            this.maxMarkerPath = new Path
            {
                Stretch = Stretch.None
            };
            this.minMarkerPath = new Path
            {
                Stretch = Stretch.None
            };
            this.negativePointsPath = new Path
            {
                Stretch = Stretch.None
            };
            this.positivePointsPath = new Path
            {
                Stretch = Stretch.None
            };
            this.refLineShape = new Line
            {
                Stretch = Stretch.None
            };
			// Every resize redraws everything, because the mapper scales by the current client box
			// and stale coordinates would no longer fit.
			this.SizeChanged += delegate(object sender, SizeChangedEventArgs args)
			{
				this.UpdateVisuals(UpdateMode.All);
			};
		}

        /// <summary>
        /// Bindings are set here, not in the constructor, and they are set even when the template
        /// has no layoutRoot; in that case the shapes stay out of the visual tree.
        /// </summary>
        public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
            // The cast throws if the template part named "layoutRoot" exists but is not a Panel;
            // if the part is missing, the result is null.
            this.layoutRoot = (Panel)base.GetTemplateChild("layoutRoot");
            // Adding order sets drawing order among equal ZIndex values: positive points at the
            // bottom, then negative points, end, min and max markers.
            if (this.layoutRoot != null)
			{
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.positivePointsPath);
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.negativePointsPath);
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.endMarkersPath);
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.minMarkerPath);
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.maxMarkerPath);
                ((IList<UIElement>)this.layoutRoot.Children).Add(this.refLineShape);
			}
			// Raises the reference line above all other shapes, whatever order the children were
			// added in.
			Canvas.SetZIndex(this.refLineShape, 1000);
			// StrokeThickness is shared by all five Path shapes, so points and markers always draw
			// with the same outline width.
			this.SetBindings(SparkLineBase.StrokeThicknessProperty, Shape.StrokeThicknessProperty, null, new Shape[]
			{
                this.positivePointsPath,
                this.negativePointsPath,
                this.endMarkersPath,
                this.minMarkerPath,
                this.maxMarkerPath
			});
            this.SetBindings(SparkLineBase.RefLineStrokeThicknessProperty, Shape.StrokeThicknessProperty, null, new Shape[]
			{
                this.refLineShape,
			});
            this.SetBindings(SparkLineBase.RefLineStrokeProperty, Shape.StrokeProperty, null, new Shape[] {
                this.refLineShape, 
            });
            this.SetBindings(SparkLineBase.PositivePointStrokeProperty, Shape.StrokeProperty, null, new Shape[]
			{
                this.positivePointsPath
			});
            this.SetBindings(SparkLineBase.NegativePointStrokeProperty, Shape.StrokeProperty, null, new Shape[]
			{
                this.negativePointsPath
			});
            this.SetBindings(SparkLineBase.PositivePointFillProperty, Shape.FillProperty, null, new Shape[]
			{
                this.positivePointsPath
			});
            this.SetBindings(SparkLineBase.NegativePointFillProperty, Shape.FillProperty, null, new Shape[]
			{
                this.negativePointsPath
			});
            this.SetBindings(SparkLineBase.EndMarkerFillProperty, Shape.FillProperty, null, new Shape[]
			{
                this.endMarkersPath
			});
            this.SetBindings(SparkLineBase.EndMarkerStrokeProperty, Shape.StrokeProperty, null, new Shape[]
			{
                this.endMarkersPath
			});
            this.SetBindings(SparkLineBase.MinMarkerFillProperty, Shape.FillProperty, null, new Shape[]
			{
                this.minMarkerPath
			});
            this.SetBindings(SparkLineBase.MinMarkerStrokeProperty, Shape.StrokeProperty, null, new Shape[]
			{
                this.minMarkerPath
			});
            this.SetBindings(SparkLineBase.MaxMarkerFillProperty, Shape.FillProperty, null, new Shape[]
			{
                this.maxMarkerPath
			});
            this.SetBindings(SparkLineBase.MaxMarkerStrokeProperty, Shape.StrokeProperty, null, new Shape[]
			{
                this.maxMarkerPath
			});
            // The three Show* flags drive shape Visibility through this converter, so hiding a
            // group does not clear its geometry.
            IValueConverter falseToCollapsedVisibility = VisibilityConverter.FalseToCollapsedVisibility;
			this.SetBindings(SparkLineBase.ShowPointsProperty, UIElement.VisibilityProperty, falseToCollapsedVisibility, new Shape[]
			{
                this.positivePointsPath,
                this.negativePointsPath
			});
			this.SetBindings(SparkLineBase.ShowMarkersProperty, UIElement.VisibilityProperty, falseToCollapsedVisibility, new Shape[]
			{
                this.endMarkersPath,
                this.minMarkerPath,
                this.maxMarkerPath
			});
			this.SetBindings(SparkLineBase.ShowRefLineProperty, UIElement.VisibilityProperty, falseToCollapsedVisibility, new Shape[]
			{
				this.refLineShape
			});
		}

		/// <summary>
		/// Builds the marker flags from the four visibility properties. With the defaults (start
		/// and end true, min and max false) the result is EdgeLeft | EdgeRight = AllEdges (3).
		/// </summary>
		protected EnumeratePointsMode GetMarkerMode()
		{
			EnumeratePointsMode enumeratePointsMode = EnumeratePointsMode.None;
			if (this.IsStartMarkerVisible)
			{
				enumeratePointsMode |= EnumeratePointsMode.EdgeLeft;
			}
			if (this.IsEndMarkerVisible)
			{
				enumeratePointsMode |= EnumeratePointsMode.EdgeRight;
			}
			if (this.IsMinMarkerVisible)
			{
				enumeratePointsMode |= EnumeratePointsMode.Min;
			}
			if (this.IsMaxMarkerVisible)
			{
				enumeratePointsMode |= EnumeratePointsMode.Max;
			}
			return enumeratePointsMode;
		}

        /// <summary>
        /// Each binding reads sourceProperty from this control, so later changes to the control's
        /// property flow to every target shape automatically.
        /// </summary>
        protected void SetBindings(DependencyProperty sourceProperty, DependencyProperty targetProperty, IValueConverter converter, params Shape[] targets)
        {
            foreach (Shape target in targets)
            {
                target.SetBinding(targetProperty, new Binding { Path = new PropertyPath(sourceProperty), Source = this, Converter = converter });
            }
        }

		/// <summary>
		/// Hook run after Values or ZeroValue changes; the base does nothing.
		/// </summary>
		protected virtual void UpdateData()
		{
		}

		/// <summary>
		/// Base behaviour ignores mode and only repositions the reference line; overrides are
		/// expected to redraw what the mode asks for.
		/// </summary>
		protected virtual void UpdateVisuals(UpdateMode mode)
		{
			this.UpdateRefline();
		}

		/// <summary>
		/// Extent of the data in point space. The base returns an empty rect, which makes GetMapper
		/// fall back to the raw view size.
		/// </summary>
		protected virtual Rect GetPointsRect()
		{
			return new Rect(0.0, 0.0, 0.0, 0.0);
		}

		/// <summary>
		/// Static callback for the four Is*MarkerVisible properties; d is always a SparkLineBase
		/// because they are registered on that type.
		/// </summary>
		private static void OnMarkerModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            ((SparkLineBase)d).UpdateVisuals(UpdateMode.Markers);
		}

		/// <summary>
		/// Client box of layoutRoot used as the target of the mapper; it is an empty rect until
		/// OnApplyTemplate has found the panel.
		/// </summary>
		protected Rect PointViewBox
		{
			get
			{
				if (this.layoutRoot == null)
				{
					return new Rect(0.0, 0.0, 0.0, 0.0);
				}
				return UIHelper.GetClientBox(this.layoutRoot);
			}
		}

		/// <summary>
		/// Draws the line at point-space Y = 0, the level of ZeroValue, from the left to the right
		/// edge of the points rect.
		/// </summary>
		private void UpdateRefline()
		{
			Rect pointsRect = this.GetPointsRect();
            Func<Point, Point> mapper = null;
            if (InfoBase != null)
            {
                mapper = InfoBase.GetMapper(this.PointViewBox, pointsRect);
            }
            // Without InfoBase there is no mapper, so the line keeps its previous coordinates.
            if (mapper == null)
			{
				return;
			}
			// Example: values [3, 7, 1] with ZeroValue 2 give MaxValue 5. In a 100-high view with
			// points rect height 6, yr = 100 / 6, so Y = (5 − 0) * 100 / 6 ≈ 83.3.
			Point point = mapper(new Point(pointsRect.Left, 0.0));
			Point point2 = mapper(new Point(pointsRect.Right, 0.0));
			this.refLineShape.X1 = point.X;
			this.refLineShape.Y1 = point.Y;
			this.refLineShape.X2 = point2.X;
			this.refLineShape.Y2 = point2.Y;
		}

		private void HandleSizeChanged(object sender, SizeChangedEventArgs args)
		{
            this.UpdateVisuals(UpdateMode.All);
		}
        
		/// <summary>
		/// Brush properties default to null, so until a style or caller sets them the bound shapes
		/// draw no stroke or fill.
		/// </summary>
		public static readonly DependencyProperty PositivePointStrokeProperty = DependencyProperty.Register("PositivePointStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Negative point circle stroke
        /// </summary>
		public static readonly DependencyProperty NegativePointStrokeProperty = DependencyProperty.Register("NegativePointStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

		public static readonly DependencyProperty PositivePointFillProperty = DependencyProperty.Register("PositivePointFill", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

		public static readonly DependencyProperty NegativePointFillProperty = DependencyProperty.Register("NegativePointFill", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// End Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty EndMarkerStrokeProperty = DependencyProperty.Register("EndMarkerStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// End Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty EndMarkerFillProperty = DependencyProperty.Register("EndMarkerFill", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Min Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty MinMarkerStrokeProperty = DependencyProperty.Register("MinMarkerStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Min Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty MinMarkerFillProperty = DependencyProperty.Register("MinMarkerFill", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Max Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty MaxMarkerStrokeProperty = DependencyProperty.Register("MaxMarkerStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Max Point Marker Circle
        /// </summary>
        public static readonly DependencyProperty MaxMarkerFillProperty = DependencyProperty.Register("MaxMarkerFill", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));
		
        /// <summary>
        /// Line Stroke thickness (view box points)
        /// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(SparkLineBase), new PropertyMetadata(1.0));
		
        /// <summary>
        /// Min and max markers start hidden; start and end markers start shown.
        /// </summary>
        public static readonly DependencyProperty IsMinMarkerVisibleProperty = DependencyProperty.Register("IsMinMarkerVisible", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(false, OnMarkerModePropertyChanged));

		public static readonly DependencyProperty IsMaxMarkerVisibleProperty = DependencyProperty.Register("IsMaxMarkerVisible", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(false, OnMarkerModePropertyChanged));

		public static readonly DependencyProperty IsStartMarkerVisibleProperty = DependencyProperty.Register("IsStartMarkerVisible", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(true, OnMarkerModePropertyChanged));

		public static readonly DependencyProperty IsEndMarkerVisibleProperty = DependencyProperty.Register("IsEndMarkerVisible", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(true, OnMarkerModePropertyChanged));

        /// <summary>
        /// Нужно ли отображать все точки
        /// </summary>
		public static readonly DependencyProperty ShowPointsProperty = DependencyProperty.Register("ShowPoints", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(false));

        /// <summary>
        /// Нужно ли отображать маркеры
        /// </summary>
        public static readonly DependencyProperty ShowMarkersProperty = DependencyProperty.Register("ShowMarkers", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(false));

        /// <summary>
        /// Нужно ли отображать линию отсчета
        /// </summary>
		public static readonly DependencyProperty ShowRefLineProperty = DependencyProperty.Register("ShowRefLine", typeof(bool), typeof(SparkLineBase), new PropertyMetadata(false));

        /// <summary>
        /// Цвет линии отсчета
        /// </summary>
		public static readonly DependencyProperty RefLineStrokeProperty = DependencyProperty.Register("RefLineStroke", typeof(Brush), typeof(SparkLineBase), new PropertyMetadata(null));

        /// <summary>
        /// Ширина линии отсчета (точки в координатах layout box)
        /// </summary>
		public static readonly DependencyProperty RefLineStrokeThicknessProperty = DependencyProperty.Register("RefLineStrokeThickness", typeof(double), typeof(SparkLineBase), new PropertyMetadata(1.0));

		/// <summary>
		/// The shapes are owned by this control; subclasses fill in their geometry but do not
		/// replace them.
		/// </summary>
		protected readonly Path endMarkersPath;

		protected readonly Path maxMarkerPath;
        
		protected readonly Path minMarkerPath;

		protected readonly Path negativePointsPath;
        
		protected readonly Path positivePointsPath;

		protected readonly Line refLineShape;

		/// <summary>
		/// Set once per OnApplyTemplate; null until then or if the template lacks the part.
		/// </summary>
		protected Panel layoutRoot;

		private List<double> values;

		private double zeroValue;

		/// <summary>
		/// Horizontal distance in point space between consecutive values: value i sits at X = i *
		/// 10.
		/// </summary>
		protected const double xstep = 10.0;
        
		/// <summary>
		/// Bit flags; AllEdges, MinMax and AllMarkers are unions of the single bits. Points is
		/// handled apart from them in EnumeratePoints.
		/// </summary>
		[Flags]
		protected enum EnumeratePointsMode
		{
			None = 0,
			EdgeLeft = 1,
			EdgeRight = 2,
			AllEdges = 3,
			Min = 4,
			Max = 8,
			MinMax = 12,
			AllMarkers = 15,
			/// <summary>
			/// Points has every low bit set, so EnumeratePoints tests it by equality before the bit
			/// tests; otherwise it would match every marker bit.
			/// </summary>
			Points = 65535
		}

		/// <summary>
		/// Built from a snapshot of the values; all point-space data is readonly after
		/// construction.
		/// </summary>
		protected abstract class SparkLineInfoBase
		{
			/// <summary>
			/// MaxPoint and MinPoint are whole points, so markers can be placed at their X as well
			/// as their Y.
			/// </summary>
			protected readonly Point MaxPoint;
			
			protected readonly double MaxValue;

			protected readonly Point MinPoint;
			
			protected readonly double MinValue;
			
			/// <summary>
			/// Point-space coordinates in input order; X grows by xstep and Y is value minus
			/// zeroValue.
			/// </summary>
			public readonly List<Point> Points;
			
            /// <summary>
            /// Example: values [3, 7, 1] with zeroValue 2 give Points (0,1), (10,5), (20,−1),
            /// MaxPoint (10,5) and MinPoint (20,−1).
            /// </summary>
            protected SparkLineInfoBase(IEnumerable<double> values, double zeroValue)
			{
				this.Points = values.Select((v, i) => new Point(i * xstep, v - zeroValue)).ToList<Point>();
				// Starting values that any real Y replaces. With no values they remain, so
				// MinValue is double.MaxValue and MaxValue is double.MinValue.
				this.MinPoint = new Point(0.0, double.MaxValue);
				this.MaxPoint = new Point(0.0, double.MinValue);
				// Strict comparisons keep the first of equal extremes, and NaN values never become
				// min or max.
				foreach (Point current in this.Points)
				{
					if (current.Y > this.MaxPoint.Y)
					{
						this.MaxPoint = current;
					}
					if (current.Y < this.MinPoint.Y)
					{
						this.MinPoint = current;
					}
				}
				this.MaxValue = this.MaxPoint.Y;
				this.MinValue = this.MinPoint.Y;
			}
            
			/// <summary>
			/// Lazy sequence of the points to mark, in the order left edge, right edge, min, max. A
			/// point can appear twice when, for example, the first value is also the minimum.
			/// </summary>
			protected IEnumerable<Point> EnumeratePoints(EnumeratePointsMode mode)
			{
				if (mode == EnumeratePointsMode.Points)
				{
					foreach (Point point in this.Points)
					{
						yield return point;
					}
				}
				else
				{
					// First and Last need at least one point, so edge flags must not be requested
					// for an empty series; they throw InvalidOperationException on an empty list.
					if ((mode & EnumeratePointsMode.EdgeLeft) != EnumeratePointsMode.None)
					{
						yield return this.Points.First<Point>();
					}
					if ((mode & EnumeratePointsMode.EdgeRight) != EnumeratePointsMode.None)
					{
						yield return this.Points.Last<Point>();
					}
					if ((mode & EnumeratePointsMode.Min) != EnumeratePointsMode.None)
					{
						yield return this.MinPoint;
					}
					if ((mode & EnumeratePointsMode.Max) != EnumeratePointsMode.None)
					{
						yield return this.MaxPoint;
					}
				}
				yield break;
			}
			
			/// <summary>
			/// Returns a function from point space to view space that scales X by xr and Y by yr,
			/// and flips Y so that MaxValue lands at the top (Y = 0).
			/// </summary>
			public Func<Point, Point> GetMapper(Rect viewRect, Rect pointsRect)
			{
				Point tl;
				// Example: a 100-wide view and points 0..40 wide give xr = 2.5. A zero points
				// width gives Infinity or NaN, which the checks below replace.
				double xr = viewRect.Width / pointsRect.Width;
				double yr = viewRect.Height / pointsRect.Height;
				// Fallback for an empty or zero-extent points rect: it scales by the view size
				// itself, which equals treating the points extent as 1.
				if (double.IsNaN(xr) || double.IsInfinity(xr))
				{
					xr = viewRect.Width;
				}
				if (double.IsNaN(yr) || double.IsInfinity(yr))
				{
					yr = viewRect.Height;
				}
                // The origin uses X = 0 rather than pointsRect.Left, and MaxValue rather than
                // pointsRect.Top.
                tl = new Point(0, MaxValue);

				// Example: with xr 2.5, yr 5 and MaxValue 5, the point (20, 3) maps to ((20 − 0) *
				// 2.5, (5 − 3) * 5) = (50, 10).
				return delegate(Point point)
				{
					double x = (point.X - tl.X) * xr;
					double y = (tl.Y - point.Y) * yr;
					return new Point(x, y);
				};
			}

		}
		/// <summary>
		/// Tells UpdateVisuals which parts to redraw; All = 7 = Line | Markers | Points.
		/// </summary>
		[Flags]
		protected enum UpdateMode
		{
			None = 0,
			Line = 1,
			Markers = 2,
			Points = 4,
			All = 7
		}
	}
}
