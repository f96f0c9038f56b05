using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.UI.Controls
{
    /// <summary>
    ///     A tile with flip transitions.
    /// </summary>
    public class TileTransitionControl : ContentControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        private Control contentControl;

        private bool isVisible;
        private ContentControl[,] tileContainersArray;
        private Grid tileGrid;
        private TileControl[,] tilesArray;
        private int xCount;
        private int yCount;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TileTransitionControl" /> class.
        /// </summary>
        public TileTransitionControl()
        {
            // Fields are set directly so BuildTiles runs only once here instead of once per
            // setter.
            xCount = 6;
            yCount = 6;

            DefaultStyleKey = typeof(TileTransitionControl);

            // Must precede UpdateVisualState, which indexes tileContainersArray.
            // CreateTileContainer is virtual, so an override runs before a derived class's
            // constructor body.
            BuildTiles();

            SizeChanged += (sender, args) => UpdateTiles();

            UpdateVisualState();
        }

        #endregion //Constructors

        #region Dependency Properties

        #region ImageSource

        /// <summary>
        ///     Identifies the <see cref="ImageSource" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty
            = DependencyPropertyManager.Register(
                "ImageSource",
                typeof(ImageSource),
                typeof(TileTransitionControl),
                new PropertyMetadata(null, OnImageSourcePropertyChanged));

        #endregion

        #region IsInTransition

        /// <summary>
        ///     Identifies the <see cref="IsInTransition" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInTransitionProperty
            = DependencyPropertyManager.Register(
                "IsInTransition",
                typeof(bool),
                typeof(TileTransitionControl),
                new PropertyMetadata(false, OnIsInTransitionPropertyChanged));

        #endregion //IsInTransition

        #endregion //Dependency Properties

        #region Properties

        /// <summary>
        ///     Gets or sets the image source.
        /// </summary>
        /// <value>The image source.</value>
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public bool IsInTransition
        {
            get
            {
                return (bool)GetValue(IsInTransitionProperty);
            }
            set
            {
                SetValue(IsInTransitionProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the source is visible.
        /// </summary>
        /// <value>
        ///     <see langword="true" /> if this instance is the source is visible; otherwise, <see langword="false" />.
        /// </value>
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }

            set
            {
                isVisible = value;
                // Every set restarts the wave, even when the value is unchanged.
                UpdateVisualState();
            }
        }

        /// <summary>
        ///     Gets or sets the number of columns.
        /// </summary>
        /// <value>The x count.</value>
        public int XCount
        {
            get
            {
                return xCount;
            }
            set
            {
                // Clamped to at least 1 so the arrays are never empty and the divisions in
                // UpdateTiles and UpdateVisualState never use zero.
                xCount = Math.Max(1, value);
                // Any change replaces every tile and container with new ones.
                BuildTiles();
            }
        }

        /// <summary>
        ///     Gets or sets the number of rows.
        /// </summary>
        /// <value>The y count.</value>
        public int YCount
        {
            get
            {
                return yCount;
            }
            set
            {
                yCount = Math.Max(1, value);
                BuildTiles();
            }
        }

        #endregion //Properties

        #region Overrides

        /// <summary>
        /// Builds the visual tree for the <see cref="T:System.Windows.Controls.Control"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part yields null and is tolerated later; a part of the wrong type makes
            // the cast throw.
            tileGrid = (Grid)GetTemplateChild("TileGrid");
            contentControl = (Control)GetTemplateChild("contentControl");

            // Also called from BuildTiles, so the tiles reach the grid whichever of the two
            // happens first.
            AddTilesToGrid();
        }

        #endregion //Overrides

        #region Virtual Methods

        /// <summary>
        /// Creates a tile container.
        /// </summary>
        /// <param name="x">The column index.</param>
        /// <param name="y">The row index.</param>
        /// <returns>A tile container.</returns>
        protected virtual ContentControl CreateTileContainer(int x, int y)
        {
            var content = new SpinTileContainer();

            // Each container reports its own transition so the control can combine them.
            content.AddValueChanged(SpinTileContainer.IsInTransitionProperty, OnIsInTransitionChangedHandler);

            return content;
        }

        /// <summary>
        /// Called before the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property changes.
        /// </summary>
        /// <param name="oldContent">The old value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.</param>
        /// <param name="newContent">The new value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            if (ImageSource != null)
            {
                // The handler is registered before the tiles are hidden, so the IsInTransition
                // changes caused by the hide wave reach it; the new snapshot is taken only once no
                // tile is still turning.
                this.InvokeOnPropertyChanged(

                    "IsInTransition",
                    () =>
                    {
                        if (IsInTransition)
                        {
                            return false;
                        }
                        SetNewImageSource();
                        return true;
                    }
                );
                IsVisible = false;
                return;
            }

            // With no previous snapshot there is nothing to hide, so the new content is captured
            // at once.
            SetNewImageSource();
        }

        #endregion //Virtual Methods

        #region Private Methods

        /// <summary>
        ///     Adds the tiles to the grid.
        /// </summary>
        private void AddTilesToGrid()
        {
            if (tileGrid == null)
            {
                return;
            }

            // Removes any previous containers so a rebuild does not leave stale tiles in the grid.
            tileGrid.Children.Clear();
            tileGrid.ColumnDefinitions.Clear();
            tileGrid.RowDefinitions.Clear();

            for (int x = 0; x < xCount; x++)
            {
                // Default definitions are star sized, so all columns and rows share the space
                // equally.
                tileGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            for (int y = 0; y < yCount; y++)
            {
                tileGrid.RowDefinitions.Add(new RowDefinition());
            }

            if (tileContainersArray == null)
            {
                return;
            }

            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    tileGrid.Children.Add(tileContainersArray[x, y]);
                }
            }
        }

        /// <summary>
        ///     Builds the tiles.
        /// </summary>
        private void BuildTiles()
        {
            tilesArray = new TileControl[xCount, yCount];
            tileContainersArray = new ContentControl[xCount, yCount];

            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    var tile = new TileControl();
                    tilesArray[x, y] = tile;

                    var content = CreateTileContainer(x, y);
                    content.Content = tile;
                    tileContainersArray[x, y] = content;

                    // Placement is set on the container, since the container, not the tile, is the
                    // grid child.
                    Grid.SetColumn(content, x);
                    Grid.SetRow(content, y);
                }
            }

            AddTilesToGrid();

            UpdateTiles();
        }

        /// <summary>
        ///     Called when the image source property changed.
        /// </summary>
        /// <param name="d">
        ///     The <see cref="System.Windows.DependencyObject" /> on
        ///     which the property has changed value.
        /// </param>
        /// <param name="e">
        ///     Event data that is issued by any event that
        ///     tracks changes to the effective value of this property.
        /// </param>
        private static void OnImageSourcePropertyChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            ((TileTransitionControl)d).UpdateTiles();
        }

        /// <summary>
        /// Called when [is in transition changed handler].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnIsInTransitionChangedHandler(object sender, EventArgs e)
        {
            // True while any container is turning; containers that are not SpinTileContainer never
            // count.
            IsInTransition = tileContainersArray.OfType<SpinTileContainer>().Any(t => t.IsInTransition);
        }

        /// <summary>
        ///     Called when [is in transition property changed].
        /// </summary>
        /// <param name="d">
        ///     The <see cref="System.Windows.DependencyObject" /> on
        ///     which the property has changed value.
        /// </param>
        /// <param name="e">
        ///     Event data that is issued by any event that
        ///     tracks changes to the effective value of this property.
        /// </param>
        private static void OnIsInTransitionPropertyChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            ((TileTransitionControl)d).OnPropertyChanged("IsInTransition");
        }

        private void OnTransitionCompleted()
        {

        }

        private static void OnTransitionCompletedPropertyChanged(
           DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            ((TileTransitionControl)d).OnTransitionCompleted();
        }

        /// <summary>
        ///     Sets image source.
        /// </summary>
        private void SetNewImageSource()
        {
            // Before the template is applied there is nothing to capture, so no snapshot is taken.
            if (contentControl == null)
            {
                return;
            }

            contentControl.SetVisualBrushMode(VisualBrushMode.OnLayoutUpdate);

            // The callback is registered before the forced layout pass below, so that pass can run
            // it.
            contentControl.InvokeOnLayoutUpdate(

                    () =>
                    {
                        // Binding to the captured bitmap makes every later bitmap change flow
                        // through OnImageSourcePropertyChanged into all tiles.
                        SetBinding(ImageSourceProperty,
                            new Binding {
                                            Path = new PropertyPath(FrameworkElementExtension.VisualBitmapProperty),
                                            Source = contentControl
                                        });
                        // Revealing only after the binding exists means the tiles turn over onto
                        // the new image.
                        IsVisible = true;
                    }

                );

            contentControl.UpdateLayout();
        }

        /// <summary>
        ///     Updates the tiles.
        /// </summary>
        private void UpdateTiles()
        {
            if (tilesArray == null)
            {
                return;
            }

            // Each tile shows one slice of the shared image, e.g. a 600 x 300 control with 6 x 6
            // tiles gives tile (2,3) the box (200, 150, 100, 50). Before layout ActualWidth is 0,
            // so the boxes are empty until SizeChanged runs this again.
            double width = ActualWidth / xCount;
            double height = ActualHeight / yCount;

            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    var tile = tilesArray[x, y];

                    tile.ImageSource = ImageSource;
                    tile.ViewBox = new System.Windows.Rect(
                        x * width,
                        y * height,
                        width,
                        height);
                }
            }
        }

        /// <summary>
        ///     Updates the visual state.
        /// </summary>
        private void UpdateVisualState()
        {
            string visualState = isVisible ? "Visible" : "Hidden";

            // The wave runs along anti-diagonals (x + y constant), so the number of diagonals is 2
            // * max - 1 and every tile index sum fits below it.
            var biggerRowCount = Math.Max(xCount, yCount);
            int fullLength = biggerRowCount + biggerRowCount - 1;
            // The wave is spread over about one second; for 6 x 6 this gives 11 diagonals and diff
            // = 90 ms after integer division.
            int diff = 1000 / fullLength;
           
            for (int rowCount = 0; rowCount < fullLength; rowCount++)
            {
                for (int b = 0; b < rowCount + 1; b++)
                {
                    int x = rowCount - b;
                    if (x < xCount && b < yCount)
                    {
                        // Delay is 45 ms per diagonal plus 45 ms per row within it, e.g. tile
                        // (0,0) starts at 0 ms and tile (5,5) at 450 + 225 = 675 ms.
                        var visualStateDelay = TimeSpan.FromMilliseconds((diff * rowCount / 2d) + (diff * b / 2d));

                        // Copied to a local so each delayed action targets its own container
                        // rather than the loop variables.
                        var tileContainers = tileContainersArray[x, b];
                        TimerUtil.DelayedExecute(visualStateDelay, () => tileContainers.SetVisualState(visualState));
                    }
                }
            }

        }

        #endregion //Private Methods

        #region Events

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region OnPropertyChanged

        protected virtual void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberNameAttribute] string propertyName = null)
        {
            // Copied to a local so a handler removed between the check and the call is not invoked
            // as null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #endregion
    }
}
