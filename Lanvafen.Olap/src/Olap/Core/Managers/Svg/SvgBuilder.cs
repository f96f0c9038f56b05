/*
 * Builds an SVG picture of a pivot grid and can also render that picture to a PNG encoded as
 * base64. GenerateSvgDocument fetches the full grid model from a provider and stores the model and
 * four region sizes in fields. It then draws the outer border, the captions and the two header
 * backgrounds, and calls WriteColumnMembers, WriteRowMembers and WriteCellDataMembers in that
 * order; those three read the shared fields, so they depend on GenerateSvgDocument having set them
 * first. All elements are appended to the one SvgDocument the builder holds, in paint order. The
 * icon helpers turn a member's empty, ellipse and drill-down flags into a small plus, minus or dot
 * shape.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Providers;
using Svg;
using Lanvafen.Olap.Common.Utilities;
using UILibrary.Olap.UITestApplication.Web.Svg;
using Color = System.Drawing.Color;

#endregion

namespace Lanvafen.Olap.Core.Managers.Svg {
    /// <summary>
    /// Kind of marker drawn at the left of a header cell; GetRowColMemberIconType picks it and
    /// CreateIcon maps each value to a shape, with None meaning no element at all.
    /// </summary>
    public enum CellIconType {
        Plus,
        Minus,
        Ellipse,
        None
    }

    /// <summary>
    ///     Summary description for SvgTransfomer
    /// </summary>
    public class SvgBuilder {
        /// <summary>
        /// Not read by any drawing code in this class; text elements take their font name from
        /// GridOptions.FontName instead.
        /// </summary>
        private FontFamily _fontFamily = new FontFamily("Verdana");
        /// <summary>
        /// Created once per builder and returned by GenerateSvgDocument, so every call appends its
        /// rectangles, lines and text to this same instance.
        /// </summary>
        private SvgDocument _svgDocument = new SvgDocument();
        /// <summary>
        /// Grid model fetched in GenerateSvgDocument; its PivotTable array is what the three Write
        /// methods index into.
        /// </summary>
        private PivotGridModel universalPivotGrid;
        /// <summary>
        /// Number of header rows above the data area, taken from FixedRowSize; used as the vertical
        /// offset of every row header and data cell.
        /// </summary>
        private int ColumnMembersRowsCount;
        /// <summary>
        /// Number of data columns, taken from the second dimension of columnsMembers.
        /// </summary>
        private int ColumnMembersColumnsCount;
        /// <summary>
        /// Number of data rows, taken from the provider's RowsWithPropertiesMembers array rather
        /// than from the grid model.
        /// </summary>
        private int RowMembersRowsCount;
        /// <summary>
        /// Number of row-header columns to the left of the data area; used as the horizontal offset
        /// of every column header and data cell.
        /// </summary>
        private int RowMembersColumnsCount;
        /// <summary>
        /// Default size in pixels, replaced by GenerateSvgDocument with the values from its own
        /// options.
        /// </summary>
        private int _cellHeight = 25;
        private int _cellWidth = 100;

        /// <summary>
        /// Options actually used for drawing; GenerateSvgDocument overwrites this on every call, so
        /// any value set from outside is discarded.
        /// </summary>
        public PivotGridOptions GridOptions { get; set; }
        /// <summary>
        /// Options passed to the constructor; only HeaderBackground is read from them.
        /// </summary>
        public PivotGridOptions Options { get; set; }
        public FontFamily FontFamily {
            get { return _fontFamily; }
            set { _fontFamily = value; }
        }
        

        public SvgDocument SvgDocument {
            get { return _svgDocument; }            
        }
        

        /// <summary>
        /// Values of zero or less are ignored and the previous height is kept, so every coordinate
        /// product below stays non-negative.
        /// </summary>
        public int CellHeight {
            set { 
                if(value>0)
                    _cellHeight = value;
            }
            get { return _cellHeight; }
        }

        /// <summary>
        /// Same guard as CellHeight: a width of zero or less leaves the current width unchanged.
        /// </summary>
        public int CellWidth {
            set {
                if (value > 0)
                    _cellWidth = value;
            }
            get { return _cellWidth; }
        }


        public SvgBuilder(PivotGridOptions options) {
            Options = options;
        }

        /// <summary>
        /// Parses the hex string through the utilities Color type and copies all four channels,
        /// alpha included, into a System.Drawing.Color.
        /// </summary>
        Color FromHexString(string hex) {
            var color = new Lanvafen.Olap.Common.Utilities.Color(hex);
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public SvgDocument GenerateSvgDocument(PivotGridModelProvider universalPivotGridProvider) {

            // Fixed drawing settings of 22 by 104 pixel cells, 1 pixel grid lines and size 11
            // text; only the header background comes from the caller's Options.
            PivotGridOptions svgGridOptions = new PivotGridOptions {
                CellHeight = 22,
                CellWidth = 104,
                HeaderBackground = Options.HeaderBackground,
                GridLineWidth = 1,
                FontSize = 11,
                FontName = "Portable User Interface"
            };


            GridOptions = svgGridOptions;

            // Both values are positive, so the setters always accept them and the rest of the
            // method works with 22 by 104 cells.
            CellHeight = GridOptions.CellHeight;
            CellWidth = GridOptions.CellWidth;

            universalPivotGrid = universalPivotGridProvider.GetFullPivotGrid();
            
            // With no model, cell data or pivot table, a new empty document is returned, not the
            // builder's own document, and no field beyond universalPivotGrid is updated.
            if (universalPivotGrid == null ||
                universalPivotGrid.cellsData == null ||
                (object[,]) universalPivotGrid.PivotTable == null) {
                return new SvgDocument();
            }

            var rows = universalPivotGridProvider.RowsWithPropertiesMembers;

            ColumnMembersRowsCount = universalPivotGrid.FixedRowSize;
            ColumnMembersColumnsCount = universalPivotGrid.columnsMembers.GetLength(1);

            // Rows come from the provider's array, which includes property rows, so its dimensions
            // give both the data row count and the row-header column count.
            RowMembersRowsCount = rows.GetLength(0);
            RowMembersColumnsCount = rows.GetLength(1);

            // Example: 2 header rows, 5 data rows, 1 row-header column and 3 data columns give a
            // document of 22 × 7 = 154 by 104 × 4 = 416 pixels.
            SvgDocument.Height = CellHeight*(ColumnMembersRowsCount + RowMembersRowsCount);
            SvgDocument.Width = CellWidth*(RowMembersColumnsCount + ColumnMembersColumnsCount);

            // White rectangle over the whole grid, added first so everything drawn afterwards
            // paints on top of it.
            var border = new SvgRectangle {
                X =0,
                Y = 0,
                Height = CellHeight * (ColumnMembersRowsCount + RowMembersRowsCount),
                Width = CellWidth * (RowMembersColumnsCount + ColumnMembersColumnsCount),
                Fill = new SvgColourServer(Color.White),
                Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                StrokeWidth = GridOptions.GridLineWidth
            };


            SvgDocument.Children.Add(border);

            var captions = universalPivotGridProvider.ListCaptions;

            // Draws one caption box per row-header column in the last header row; with 2 header
            // rows its top is at (2 - 1) × 22 = 22. ListCaptions needs at least
            // RowMembersColumnsCount entries.
            for (int i = 0; i < RowMembersColumnsCount; ++i) {
                var rectangle = new SvgRectangle {
                    X = i*CellWidth,
                    Y = (ColumnMembersRowsCount - 1)*CellHeight,
                    Height = CellHeight,
                    Width = CellWidth,
                    Fill = new SvgColourServer(Color.White),
                    Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                    StrokeWidth = GridOptions.GridLineWidth,
                };

                SvgDocument.Children.Add(rectangle);

                // Text is placed 6.5 pixels from the box's left edge and two thirds of the way
                // down the cell, 22 + 22 / 1.5 ≈ 36.7 in the example, so the baseline sits inside
                // the box.
                var text = new SvgText
                               {
                                X = { i*CellWidth + 6.5f },
                                Y = { (ColumnMembersRowsCount - 1)*CellHeight + CellHeight/1.5f },
                                Text = captions[i],
                                FontFamily = GridOptions.FontName,
                                FontSize = GridOptions.FontSize
                                };

                SvgDocument.Children.Add(text);
                
            }

            // Background block for the column headers, to the right of the row-header columns and
            // spanning all header rows.
            var rectangle1 = new SvgRectangle {
                X = CellWidth*RowMembersColumnsCount,
                Y = 0,
                Height = CellHeight*ColumnMembersRowsCount,
                Width = CellWidth*ColumnMembersColumnsCount, 
                Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                StrokeWidth = GridOptions.GridLineWidth,
            };
            // The header brush is always passed through ProcessGradientBrush together with this
            // rectangle.
            rectangle1.Fill = GridOptions.HeaderBackground.ToSvgBrush().ProcessGradientBrush(rectangle1);

            SvgDocument.Children.Add(rectangle1);

            // Background block for the row headers, below the header rows and spanning every
            // row-header column.
            var rectangle2 = new SvgRectangle{
                X = 0,
                Y = CellHeight*ColumnMembersRowsCount,
                Height = CellHeight*RowMembersRowsCount,
                Width = CellWidth*RowMembersColumnsCount,
                Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                StrokeWidth = GridOptions.GridLineWidth,
            };


            // A linear gradient brush is passed through ProcessGradientBrush with the target
            // rectangle; any other brush is assigned unchanged.
            if (GridOptions.HeaderBackground.ToSvgBrush() is SvgLinearGradientServer)
            {
                rectangle2.Fill =
                    GridOptions.HeaderBackground.ToSvgBrush().ProcessGradientBrush(rectangle2);
            }
            else
            {
                rectangle2.Fill = GridOptions.HeaderBackground.ToSvgBrush();
            }

            SvgDocument.Children.Add(rectangle2);

            // The three writers rely on the counts and model set above, and they run after the
            // backgrounds so their cells and text paint over them.
            WriteColumnMembers();
            WriteRowMembers();
            WriteCellDataMembers();

            return SvgDocument;
        }


        /// <summary>
        /// Builds the SVG, rasterises it with the Svg library's Draw, saves the bitmap as PNG into
        /// memory and returns those bytes as base64.
        /// </summary>
        public string PivotTableToBase64String(PivotGridModelProvider pivotGridProvider) {
            var document = GenerateSvgDocument(pivotGridProvider);

            var memoryStream = new MemoryStream();
            document.Draw().Save(memoryStream, ImageFormat.Png);

            return MemoryStreamToBase64String(memoryStream);
        }

        /// <summary>
        /// Saving leaves the stream position at its end, so the method seeks back to the start
        /// before copying Length bytes into an array; the stream is closed here, so the caller must
        /// not reuse it.
        /// </summary>
        string MemoryStreamToBase64String(MemoryStream memoryStream) {
            memoryStream.Seek(0, SeekOrigin.Begin);

            var bytes = new byte[memoryStream.Length];
            memoryStream.Read(bytes, 0, (int)memoryStream.Length);
            memoryStream.Close();

            return Convert.ToBase64String(bytes);
        }


        /// <summary>
        /// Walks the header rows and data columns; table cell [j, i + RowMembersColumnsCount] holds
        /// the column header drawn at column i of row j.
        /// </summary>
        void WriteColumnMembers() {
            for (int j = 0; j < ColumnMembersRowsCount; ++j) {
                for (int i = 0; i < ColumnMembersColumnsCount; ++i) {

                    string caption = string.Empty;
                    // Entries that are not a RowColMember keep an empty caption, draw no borders
                    // and get no icon, because CreateIcon returns null for them.
                    var rowColMember =
                        ((object[,]) universalPivotGrid.PivotTable)[j, i + RowMembersColumnsCount] as
                        RowColMember;
                    bool showLeftBorder = false;
                    bool showTopBorder = false;
                    if (rowColMember != null) {
                        caption = rowColMember.Caption;
                        showLeftBorder = rowColMember.ShowLeftBorder;
                        showTopBorder = rowColMember.ShowTopBorder;
                    }

                    // Icon centre sits 5 pixels right of and below the cell's top-left corner; for
                    // data column 0 with one row-header column that is (104 + 5, 5).
                    int tx = (RowMembersColumnsCount + i)*CellWidth + 5;
                    int ty = j*CellHeight + 5;

                    // This rectangle fills the cell with the header brush and outlines it in that
                    // same brush, so the only visible edge is the left border line added after it.
                    if (showLeftBorder) {
                        // выводим границу слева
                        SvgRectangle rectangleBorderLeft = new SvgRectangle
                                                               {
                                     X = (RowMembersColumnsCount + i)*CellWidth,
                                     Y = j*CellHeight,
                                     Height = CellHeight,
                                     Width = CellWidth,
                                     Stroke = GridOptions.HeaderBackground.ToSvgBrush()
                                 };
                        // Same gradient choice as the row-header block: only a linear gradient
                        // goes through ProcessGradientBrush.
                        if (GridOptions.HeaderBackground.ToSvgBrush() is SvgLinearGradientServer)
                        {
                            rectangleBorderLeft.Fill = 
                                GridOptions.HeaderBackground.ToSvgBrush().ProcessGradientBrush(rectangleBorderLeft);
                        }
                        else
                        {
                            rectangleBorderLeft.Fill = GridOptions.HeaderBackground.ToSvgBrush();
                        }
                        
                        SvgDocument.Children.Add(rectangleBorderLeft);

                        var lineBorderLeft = new SvgLine
                                                 {
                                     StartX = ((RowMembersColumnsCount + i))*CellWidth,
                                     StartY = j*CellHeight,
                                     EndX = ((RowMembersColumnsCount + i))*CellWidth,
                                     EndY = (j + 1)*CellHeight,
                                     Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                     StrokeWidth = GridOptions.GridLineWidth
                                 };
                        SvgDocument.Children.Add(lineBorderLeft);
                    }
                    // A border-coloured line across the full cell width at the top of row j.
                    if (showTopBorder) {
                        // рисуем границу вверху
                        var lineBorderTop = new SvgLine
                                                {
                                    StartX = ((RowMembersColumnsCount + i))*CellWidth,
                                    StartY = j*CellHeight,
                                    EndX = ((RowMembersColumnsCount + i + 1))*CellWidth,
                                    EndY = j*CellHeight,
                                    Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                    StrokeWidth = GridOptions.GridLineWidth
                                };
                        SvgDocument.Children.Add(lineBorderTop);
                    }

                    // Added after the borders and before the caption, so the icon sits above the
                    // fills and under nothing else in the cell.
                    var iconMember = CreateIcon(rowColMember, tx, ty);
                    if (iconMember != null)
                    {
                        SvgDocument.Children.Add(iconMember);
                    }

                    // Caption is offset by a twelfth of the cell width, 104 / 12 ≈ 8.7 pixels, so
                    // it follows the icon.
                    var text = new SvgText {
                                    X = { ((RowMembersColumnsCount + i))*CellWidth + (CellWidth/12f) },
                                    Y = { j*CellHeight + CellHeight/1.5f },
                                    Text = caption,
                                    FontSize = GridOptions.FontSize,
                                    FontFamily = GridOptions.FontName,
                                };

                    SvgDocument.Children.Add(text);
                }
            }

            // Vertical line at the right edge of the column-header area; in the example it runs at
            // x = 416 from y = 0 down to 44.
            var line1 = new SvgLine {
                                     StartX = CellWidth*(RowMembersColumnsCount + ColumnMembersColumnsCount),
                                     StartY = 0,
                                     EndX = CellWidth*(RowMembersColumnsCount + ColumnMembersColumnsCount),
                                     EndY = CellHeight*ColumnMembersRowsCount,
                                     Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                     StrokeWidth = GridOptions.GridLineWidth
                                 };
            SvgDocument.Children.Add(line1);
        }

        /// <summary>
        /// Walks the data rows and row-header columns; table cell [j + ColumnMembersRowsCount, i]
        /// holds the row header for data row j.
        /// </summary>
        void WriteRowMembers() {
            for (int j = 0; j < RowMembersRowsCount; ++j) {

                for (int i = 0; i < RowMembersColumnsCount; ++i) {
                    string caption = string.Empty;
                    // Stays 0 when there is no member, which gives that position a zero-height
                    // rectangle.
                    int rowSpan = 0;
                    var rowColMember =
                        ((object[,]) universalPivotGrid.PivotTable)[j + ColumnMembersRowsCount, i] as RowColMember;
                    if (rowColMember != null) {
                        caption = rowColMember.Caption;
                        rowSpan = rowColMember.RowSpan;
                    }


                    // Fixed per-level indent in pixels for nested row headers.
                    const float rectDispathx = 18.91f;
                    // Property rows are never indented; other members shift right by their drill
                    // depth, so depth 2 moves the cell 2 × 18.91 = 37.82 pixels.
                    int dispatcherX = (rowColMember != null && !rowColMember.IsProperty) ? rowColMember.PivotDrillDepth : 0;
                    
                    // Property rows get a plain white, full-width box with no indent; their icon
                    // type is None, so no marker is drawn.
                    if (rowColMember != null && rowColMember.IsProperty)
                    {
                        var rectangle2 = new SvgRectangle {
                                    X = i*CellWidth,
                                    Y = (ColumnMembersRowsCount + j)*CellHeight,
                                    Height = rowSpan*CellHeight,
                                    Width = CellWidth,
                                    Fill = new SvgColourServer(Color.White),
                                    Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                    StrokeWidth = GridOptions.GridLineWidth

                                };
                        
                        SvgDocument.Children.Add(rectangle2);
                    }
                    else {
                        // The indented box is narrowed by the same amount it moves, so its right
                        // edge stays on the column boundary: depth 2 gives width 104 - 37.82 =
                        // 66.18.
                        var rectangle1 =new SvgRectangle {
                                    X = (i*CellWidth) + dispatcherX*rectDispathx,
                                    Y = (ColumnMembersRowsCount + j)*CellHeight,
                                    Height = rowSpan*CellHeight,
                                    Width = (CellWidth) - dispatcherX*rectDispathx,
                                    Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                    StrokeWidth = GridOptions.GridLineWidth
                                };

                        if (GridOptions.HeaderBackground.ToSvgBrush() is SvgLinearGradientServer)
                        {
                            rectangle1.Fill = GridOptions.HeaderBackground.ToSvgBrush().ProcessGradientBrush(rectangle1);
                        }
                        else
                        {
                            rectangle1.Fill = GridOptions.HeaderBackground.ToSvgBrush();
                        }
                        SvgDocument.Children.Add(rectangle1);
                    }
                    

                    // Caption uses the same indent as the box plus the twelfth-of-width gap used
                    // in the column headers.
                    var text = new SvgText {
                                                  X = { (i*CellWidth) + dispatcherX*rectDispathx + (CellWidth/12f) },
                                                  Y = { (ColumnMembersRowsCount + j)*CellHeight + CellHeight/1.5f },
                                                  Text = caption,
                                                  FontSize = GridOptions.FontSize,
                                                  FontFamily = GridOptions.FontName,
                                              };
                    SvgDocument.Children.Add(text);

                    // The indent is truncated to 18 pixels per level here, so at depth 2 the icon
                    // centre is 36 + 6 = 42 pixels from the cell's left edge.
                    int tx = (i*CellWidth) + dispatcherX*(int) rectDispathx + 6;
                    int ty = (ColumnMembersRowsCount + j)*CellHeight + 6;

                    var iconMember = CreateIcon(rowColMember, tx, ty);
                    
                    if (iconMember != null)
                    {
                        SvgDocument.Children.Add(iconMember);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the data area; table cell [j + ColumnMembersRowsCount, i + RowMembersColumnsCount]
        /// holds the value for data row j and column i.
        /// </summary>
        void WriteCellDataMembers() {
            for (int j = 0; j < RowMembersRowsCount; ++j) {

                for (int i = 0; i < ColumnMembersColumnsCount; ++i) {
                    var cellMember =
                        ((object[,]) universalPivotGrid.PivotTable)[j + ColumnMembersRowsCount,
                                                                    i + RowMembersColumnsCount] as DataCellMember;

                    // Defaults for an empty or non-data position: no text, white background, black
                    // text.
                    string displayValue = string.Empty;
                    var backColorServer = new SvgColourServer(Color.White);
                    var foreColorServer = new SvgColourServer(Color.Black);

                    if (cellMember != null) {
                        // A BACK_COLOR property replaces the white default only when it yields a
                        // colour; a null result keeps the default.
                        PropertyData backColorData = (PropertyData) cellMember.GetPropertyValue("BACK_COLOR");

                        SvgColourServer colourServer = PropertyDataValueToSvgColourServer(backColorData);

                        if (colourServer != null)
                        {
                            backColorServer = colourServer;
                        }

                        PropertyData foreColorData = (PropertyData) cellMember.GetPropertyValue("FORE_COLOR");

                        SvgColourServer svgForeColor = PropertyDataValueToSvgColourServer(foreColorData);

                        if (svgForeColor != null)
                        {
                            foreColorServer = svgForeColor;
                        }

                        // CellAppearance is applied last, so when present its colours override
                        // both the defaults and the BACK_COLOR and FORE_COLOR properties.
                        if (cellMember.CellAppearance != null)
                        {
                            var color = cellMember.CellAppearance.BackColor;
                            backColorServer = new SvgColourServer(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
                            color = cellMember.CellAppearance.ForeColor;
                            foreColorServer = new SvgColourServer(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
                        }


                        // TrimStart with an empty character array removes leading white space.
                        displayValue = cellMember.DisplayValue.TrimStart(new char[] { });
                    }
                    
                    var rectangle1 = new SvgRectangle {
                                                         X = (RowMembersColumnsCount + i)*CellWidth,
                                                         Y = (ColumnMembersRowsCount + j)*CellHeight,
                                                         Height = CellHeight,
                                                         Width = CellWidth,
                                                         Fill = backColorServer,
                                                         Stroke = GridOptions.BorderStroke.ToSvgBrush(),
                                                         StrokeWidth = GridOptions.GridLineWidth
                                                     };
                    SvgDocument.Children.Add(rectangle1);

                    // Values are right-aligned: TextAnchor End places the text's end a twelfth of
                    // a cell before the right edge, e.g. 2 × 104 - 8.7 ≈ 199.3 for the first data
                    // column with one row-header column.
                    var text = new SvgText {
                                                  X = { (float) ((RowMembersColumnsCount + i + 1)
                                                               *CellWidth - CellWidth/12f) },
                                                  Y = { (ColumnMembersRowsCount + j)*CellHeight + CellHeight/1.5f },
                                                  Text = displayValue,
                                                  FontFamily = GridOptions.FontName,
                                                  FontSize = GridOptions.FontSize,
                                                  Fill = foreColorServer,
                                                  TextAnchor = SvgTextAnchor.End
                                              };
                    SvgDocument.Children.Add(text);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no property or no value, so the caller keeps its default
        /// colour. Otherwise the value's text is parsed as an integer and converted by the
        /// utilities Color.FromInt; a parse failure leaves the integer at 0. Alpha is always forced
        /// to 255, so any alpha in the value is dropped.
        /// </summary>
        SvgColourServer PropertyDataValueToSvgColourServer(PropertyData propertyData) {
            if (propertyData != null && propertyData.Value != null) {
                int color_i;
                int.TryParse(propertyData.Value.ToString(), out color_i);
                var tColor = Lanvafen.Olap.Common.Utilities.Color.FromInt(color_i);
                return new SvgColourServer(System.Drawing.Color.FromArgb(255, tColor.R, tColor.G, tColor.B));
            }

            return null;
        }


        /// <summary>
        /// The checks run in order: a missing, empty or property member never gets an icon, the
        /// ellipse flag wins over drill state, and otherwise a collapsed member shows plus and an
        /// expanded one minus.
        /// </summary>
        private CellIconType GetRowColMemberIconType(RowColMember rowColMember)
        {
            if (rowColMember == null || rowColMember.IsEmpty || rowColMember.IsProperty)
            {
                return CellIconType.None;
            }

            if (rowColMember.IsEllipseIcon)
            {
                return CellIconType.Ellipse;
            }

            return !rowColMember.DrilledDown ? CellIconType.Plus : CellIconType.Minus;
        }

        /// <summary>
        /// The centre is the given point and the shape extends radius pixels in each direction, 4
        /// by default, so the icon fits an 8 by 8 square.
        /// </summary>
        SvgVisualElement CreateIcon(RowColMember rowColMember, int centerX, int centerY, int radius = 4 )
        {
            var iconType = GetRowColMemberIconType(rowColMember);
            
            switch (iconType)
            {
                case CellIconType.None:
                    return null;
                case CellIconType.Minus:
                    return CreateMinusButton(centerX, centerY, radius);
                case CellIconType.Plus:
                    return CreatePlusButton(centerX, centerY, radius);
                case CellIconType.Ellipse:
                    return CreateEllipseIcon(centerX, centerY, radius);
            }
            return null;
        }

        /// <summary>
        /// A dark grey dot of the given radius centred on the point.
        /// </summary>
        SvgCircle CreateEllipseIcon(int centerX, int centerY, int radius)
        {
            var svgCirce = new SvgCircle
                               {
                                   CenterX = centerX,
                                   CenterY = centerY,
                                   Radius = radius,
                                   Fill = new SvgColourServer(System.Drawing.Color.DarkGray)
                               };

            return svgCirce;
        }

        /// <summary>
        /// White square of side 2 × radius around the centre, with a 2-pixel black horizontal bar
        /// inset 1 pixel from each side: centre x 109 and radius 4 give a square from 105 to 113
        /// and a bar from 106 to 112.
        /// </summary>
        SvgGroup CreateMinusButton(int centerX, int centerY, int radius)
        {
            var group = new SvgGroup();

            var rectangle = new SvgRectangle
            {
                X = (float) centerX - (uint) radius,
                Y = (float) centerY - (uint) radius,
                Height = 2*radius,
                Width = 2*radius,
                Fill = new SvgColourServer(System.Drawing.Color.White)
            };
            group.Children.Add(rectangle);

            var line = new SvgLine
            {
                StartX = (float) centerX - (uint) (radius) + 1,
                StartY = (float) centerY,
                EndX = (float) centerX + (uint) (radius) - 1,
                EndY = (float) centerY,
                Stroke = new SvgColourServer(System.Drawing.Color.Black),
                StrokeWidth = 2
            };
            group.Children.Add(line);

            return group;
        }

        /// <summary>
        /// Builds the minus button and adds a vertical bar with the same 1-pixel inset, which turns
        /// it into a plus.
        /// </summary>
        SvgGroup CreatePlusButton(int centerX, int centerY, int radius)
        {
            var group = CreateMinusButton(centerX, centerY, radius);

            var line = new SvgLine
                           {
                               StartX = centerX,
                               StartY = (float)centerY - (uint)(radius) + 1,
                               EndX = centerX,
                               EndY = (float)centerY + (uint)(radius) - 1,
                               Stroke = new SvgColourServer(System.Drawing.Color.Black),
                               StrokeWidth = 2
                           };
            group.Children.Add(line);

            return group;
        }
    }
}
