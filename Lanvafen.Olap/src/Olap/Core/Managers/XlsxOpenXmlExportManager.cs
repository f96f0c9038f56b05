/*
 * Builds an Excel workbook from the pivot-grid model of an OLAP cell set and returns it as a byte
 * array. Export turns the filter and conditional-formatting options into lists and a
 * PivotGridModelProvider. WritePivotGridToExcel then opens a template package in memory, adds
 * fonts, fills, borders and cell formats to its stylesheet, and streams the template's last
 * worksheet into a new worksheet part, putting generated rows, merge ranges and column widths in
 * place of the template's own. Rows go out in a fixed order: two blank rows, active filters,
 * header text, column-axis caption rows, data rows, footer text. Every row writer shares
 * _currentRow and _mergeCells and must advance the counter once per row so that merge references
 * line up. The two descriptor lists cache styles so that an identical format is appended only once
 * per export.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lanvafen.Olap.Common.Utilities.ColorBrush;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Providers;
using Color = Lanvafen.Olap.Common.Utilities.ColorBrush.Color;
using Text = DocumentFormat.OpenXml.Spreadsheet.Text;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// Export worker that writes the sheet with a streaming OpenXmlWriter rather than building a
    /// DOM, so each row is emitted in order and cannot be revisited; any state a later element
    /// needs, such as merges and widths, is collected in fields while rows are written.
    /// </summary>
    public class XlsxOpenXmlExportManager : IExportExcelWorker
    {
        /// <summary>
        /// One-based number of the next worksheet row to be written. Rows are written without a
        /// RowIndex, so Excel numbers them by position; this counter has to follow that position
        /// exactly for the merge references built from it to hit the right rows.
        /// </summary>
        private int _currentRow = 1;
        /// <summary>
        /// Index of the Tahoma font appended to the stylesheet; AddCellFormat uses it as the
        /// default font when a descriptor carries no fore colour.
        /// </summary>
        private UInt32Value _tahomaFontId = 1;
        /// <summary>
        /// Cache of the cell formats already appended in this export, looked up through
        /// CellFormatDescriptor.Compare so that a repeated combination of colours and number format
        /// reuses one stylesheet entry.
        /// </summary>
        private readonly List<CellFormatDescriptor> CellFormatDescriptors = new List<CellFormatDescriptor>();
        /// <summary>
        /// Cache of the custom number formats already appended in this export, keyed by FormatCode.
        /// </summary>
        private readonly List<NumberFormatDescriptor> NumberFormatDescriptors = new List<NumberFormatDescriptor>();
        /// <summary>
        /// Index of the thin all-round border that the header formats and every AddCellFormat
        /// result use.
        /// </summary>
        private UInt32Value _cellBorderStyleId;
        /// <summary>
        /// Merge ranges gathered while rows are written; they are emitted when the reader reaches
        /// the template's MergeCells element, which comes after SheetData, so all of them exist by
        /// then.
        /// </summary>
        private MergeCells _mergeCells;
        /// <summary>
        /// Column width definitions built before the sheet is streamed and written in place of the
        /// template's Columns element.
        /// </summary>
        private Columns _columnsSizes;

        /// <summary>
        /// Descriptions and hierarchies come from the same Filters list, so they stay index-aligned
        /// for WriteActiveFilters. Each option string becomes a cell-condition descriptor for the
        /// provider. The provider is disposed by the using block as soon as the workbook bytes are
        /// produced, or after a null result when there is no grid.
        /// </summary>
        public byte[] Export(
            CellSetDataProvider cellSetDataProvider,
            ExportOptions exportOptions)
        {
            var header = exportOptions.Header;
            var footer = exportOptions.Footer;
            var descriptions = exportOptions.Filters.Select(f => f.Description).ToList();
            var hierarhies = exportOptions.Filters.Select(f => f.Hierarchy).ToList();
            // 1 преобразуем настройки условного оформления ячеек 
            // из JSONа в объекты 
            var cellConditionsCollection =
                exportOptions.Options.Select(CellConditionsDescriptorBase.Deserialize).ToList();
            using (var universalPivotGridProvider =
                new PivotGridModelProvider(cellSetDataProvider, true, cellConditionsCollection))
            {
                return WritePivotGridToExcel(cellSetDataProvider, universalPivotGridProvider, header, footer, descriptions,
                    hierarhies);
            }
        }

        /// <summary>
        /// Produces the workbook in three stages: style registration, a read-and-rewrite pass over
        /// the template worksheet, and the swap of the sheet entry onto the new part. The returned
        /// bytes are taken from the stream only after the document has been closed.
        /// </summary>
        private byte[] WritePivotGridToExcel(
            CellSetDataProvider cellSetDataProvider,
            PivotGridModelProvider universalPivotGridProvider,
            string header,
            string footer,
            List<string> descriptions,
            List<string> hierarhies)
        {
            // The caches hold style indexes into the previous export's stylesheet; each call
            // starts a fresh package, so stale entries would point cells at formats that do not
            // exist in it.
            CellFormatDescriptors.Clear();
            NumberFormatDescriptors.Clear();
            var openXmlExportTemplate = new OpenXmlExportTemplate();
            var stream = new MemoryStream();
            openXmlExportTemplate.CreatePackage(stream);
            var pivotGridModel = universalPivotGridProvider.GetFullPivotGrid();
            // With no grid or no cell data the method returns null, and the template stream is
            // simply dropped.
            if (pivotGridModel == null || pivotGridModel.cellsData == null) return null;
            var cellsData = pivotGridModel.cellsData;
            var pivotTableSource = universalPivotGridProvider.RowsWithPropertiesMembers;
            // cellCount is the number of column-axis caption rows written above the data, and
            // rowCount is the width of the row-axis block on the left.
            var cellCount = pivotGridModel.FixedRowSize;
            int columnCount = pivotGridModel.columnsMembers.GetLength(1);
            int rowCount = pivotTableSource.GetLength(1);
            // Full table width in columns, used as the right edge of filter, header and footer
            // merges; for example 2 row-axis columns plus 5 column-axis columns give 7, so merges
            // end at column G.
            int tableWidth = rowCount + columnCount;
            int dataSrcRowCount = cellsData.GetLength(0);
            int dataSrcColCount = cellsData.GetLength(1);
            // These flags choose which GetCellInfo coordinates a data cell is read from and which
            // column-width groups are defined.
            bool hasColumnParam = pivotGridModel.colColumnsCount > 0;
            bool hasRowParam = pivotGridModel.rowRowsCount > 0;
            // Rewinds to the start so that SpreadsheetDocument reads the package from its first
            // byte.
            stream.Seek(0, SeekOrigin.Begin);
            using (var document = SpreadsheetDocument.Open(stream, true))
            {
                var workbookPart = document.WorkbookPart;
                // The template's last worksheet is the source whose layout is copied; its
                // relationship id is kept so that the Sheet entry pointing to it can be found and
                // redirected at the end.
                var originalPart = workbookPart.WorksheetParts.Last();
                var origninalSheetId = workbookPart.GetIdOfPart(originalPart);

                // The output is written into a separate new part because OpenXmlReader is still
                // reading the original part while the writer fills this one.
                var newPart = workbookPart.AddNewPart<WorksheetPart>();
                var newSheetId = workbookPart.GetIdOfPart(newPart);

                var stylesPart = workbookPart.WorkbookStylesPart;
                // A new empty NumberingFormats with Count 0 replaces any existing one, so
                // AddCustomNumberFormat's ids start at 164, the first id outside the built-in
                // number formats.
                stylesPart.Stylesheet.NumberingFormats = new NumberingFormats();
                stylesPart.Stylesheet.NumberingFormats.Count = 0;

                // Tahoma font initialization
                var fontSize = new FontSize { Val = 8 };
                var color = new DocumentFormat.OpenXml.Spreadsheet.Color { Theme = 1 };
                var fontName = new FontName { Val = "Tahoma" };
                var fontFamilyNumbering = new FontFamilyNumbering { Val = 2 };
                var fontCharSet = new FontCharSet { Val = 204 };
                var font = new Font();

                font.Append(fontSize);
                font.Append(color);
                font.Append(fontName);
                font.Append(fontFamilyNumbering);
                font.Append(fontCharSet);

                stylesPart.Stylesheet.Fonts.Append(font);
                // Count is read before it is increased, so it equals the zero-based index of the
                // font just appended, provided the template's Count matched its font list.
                _tahomaFontId = stylesPart.Stylesheet.Fonts.Count;
                stylesPart.Stylesheet.Fonts.Count +=
                    1;
                // End font initialization
                var fill = new Fill();
                // Solid light-grey fill for header and axis cells; the header and axis formats
                // below refer to fill index 2 directly.
                var patternFill = new PatternFill { PatternType = PatternValues.Solid };
                // The colour as ARGB hex ("FFD3D3D3"), the form that the Rgb attribute takes.
                var hexColor = System.Drawing.Color.LightGray.ToArgb().ToString("X8");
                var foregroundColor = new ForegroundColor { Rgb = hexColor };
                var backgroundColor = new BackgroundColor { Indexed = 64 };
                patternFill.Append(foregroundColor);
                patternFill.Append(backgroundColor);
                fill.Append(patternFill);
                stylesPart.Stylesheet.Fills.Append(fill);
                stylesPart.Stylesheet.Fills.Count += 1;

                var cellBorder = new Border();
                var cellBorderLeftBorder = new LeftBorder { Style = BorderStyleValues.Thin };
                var cellBorderRightBorder = new RightBorder { Style = BorderStyleValues.Thin };
                var cellBorderTopBorder = new TopBorder { Style = BorderStyleValues.Thin };
                var cellBorderBottomBorder = new BottomBorder { Style = BorderStyleValues.Thin };
                var cellBorderDiagonalBorder = new DiagonalBorder();

                cellBorder.Append(cellBorderLeftBorder);
                cellBorder.Append(cellBorderRightBorder);
                cellBorder.Append(cellBorderTopBorder);
                cellBorder.Append(cellBorderBottomBorder);
                cellBorder.Append(cellBorderDiagonalBorder);

                // The index is taken from Count before Append, the same count-as-next-index rule
                // used for every stylesheet list in this method.
                _cellBorderStyleId = stylesPart.Stylesheet.Borders.Count;
                stylesPart.Stylesheet.Borders.Append(cellBorder);
                stylesPart.Stylesheet.Borders.Count += 1;

                // AddBorderFormat takes its flags in the order left, right, top, bottom; for
                // example (true, false, true, false) gives thin left and top edges, and no call
                // here sets the bottom edge.
                UInt32Value emptyCellWithoutBoldBordersFormatId = AddBorderFormat(false, false, false, false, stylesPart);
                UInt32Value emptyCellWithTopAndRightBoldBordersFormatId =
                    AddBorderFormat(true, false, true, false, stylesPart);
                UInt32Value emptyCellWithAllBoldBordersFormatId = AddBorderFormat(true, true, true, false, stylesPart);

                UInt32Value cellWithBottomAndRightBoldBordersFormatId =
                    AddBorderFormat(false, false, true, false, stylesPart);
                UInt32Value cellWithBottomAndLeftBoldFrmat = AddBorderFormat(false, true, true, false, stylesPart);

                UInt32Value emptyCellWithRightBoldBorderFormatId =
                    AddBorderFormat(true, false, false, false, stylesPart);

                UInt32Value axisCellWithLeftAndTopBoldBordersFormatId =
                    AddBorderFormat(true, true, false, false, stylesPart);

                #region Axies Formatids

                // Each axis format wraps one of the border ids above with the grey fill, top
                // alignment and wrapping; the variants are chosen per column-axis cell from its
                // border flags further down.
                UInt32Value axisWithoutBoldBordersFormatId =
                    AddAxisFormat(emptyCellWithoutBoldBordersFormatId, stylesPart);
                UInt32Value axisWithTopAndRightBoldBordersFormatId =
                    AddAxisFormat(emptyCellWithTopAndRightBoldBordersFormatId, stylesPart);
                UInt32Value axisWithAllBoldBordersFormatId =
                    AddAxisFormat(emptyCellWithAllBoldBordersFormatId, stylesPart);
                UInt32Value axisWithBottomAndRightBoldBordersFormatId =
                    AddAxisFormat(cellWithBottomAndRightBoldBordersFormatId, stylesPart);
                UInt32Value axisWithBottomAndLeftBoldBordersFormatId =
                    AddAxisFormat(cellWithBottomAndLeftBoldFrmat, stylesPart);
                UInt32Value axisWithRightBoldBordersFormatId =
                    AddAxisFormat(emptyCellWithRightBoldBorderFormatId, stylesPart);
                UInt32Value axisWithLeftAndTopBoldBordersFormatId =
                    AddAxisFormat(axisCellWithLeftAndTopBoldBordersFormatId, stylesPart);

                #endregion

                //header format
                var cellFormatForHeader = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 1,
                    FillId = 2,
                    BorderId = _cellBorderStyleId,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyFill = true,
                    ApplyAlignment = true
                };
                // Top-aligned and wrapped; this format is the starting style of each column-axis
                // caption cell and the style for empty row-axis cells in data rows.
                var alignmentForHeader = new Alignment
                {
                    Vertical = VerticalAlignmentValues.Top,
                    WrapText = true
                };
                cellFormatForHeader.Append(alignmentForHeader);
                // Count before Append is the index of the format about to be added, so
                // cellFormatForHeaderId addresses exactly this entry.
                var cellFormatForHeaderId = stylesPart.Stylesheet.CellFormats.Count;
                stylesPart.Stylesheet.CellFormats.Append(cellFormatForHeader);
                stylesPart.Stylesheet.CellFormats.Count +=
                    1;
                //end header format

                // start table header format
                var cellFormatForTableHeader = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 1,
                    FillId = 0,
                    BorderId = _cellBorderStyleId,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyAlignment = true
                };
                // Right-aligned and without fill; its id is only the starting value of each data
                // cell's style and is replaced before the cell is written.
                var alignmentForTableHeader = new Alignment
                {
                    Vertical = VerticalAlignmentValues.Top,
                    Horizontal = HorizontalAlignmentValues.Right
                };
                cellFormatForTableHeader.Append(alignmentForTableHeader);
                var cellFormatForTableHeaderId = stylesPart.Stylesheet.CellFormats.Count;
                stylesPart.Stylesheet.CellFormats.Append(cellFormatForTableHeader);
                stylesPart.Stylesheet.CellFormats.Count +=
                    1;
                // end table header format
                var cellFormatForDates = new CellFormat
                {
                    NumberFormatId = 0,
                    FontId = 1,
                    FillId = 0,
                    BorderId = _cellBorderStyleId,
                    FormatId = 0,
                    ApplyFont = true,
                    ApplyAlignment = true
                };
                // Left-aligned and wrapped; used for filter rows, header and footer text, the
                // row-axis captions of the first header row and property members in data rows.
                var alignmentForDates = new Alignment
                {
                    Vertical = VerticalAlignmentValues.Top,
                    Horizontal = HorizontalAlignmentValues.Left,
                    WrapText = true
                };
                cellFormatForDates.Append(alignmentForDates);
                var cellFormatForDatesId = stylesPart.Stylesheet.CellFormats.Count;
                stylesPart.Stylesheet.CellFormats.Append(cellFormatForDates);
                stylesPart.Stylesheet.CellFormats.Count +=
                    1;
                // Merges start with A1:B1 and a Count of 1; that range lies in the two blank rows
                // written first. Every later merge must add 1 to Count, because the MergeCells
                // element is written with this Count.
                _mergeCells = new MergeCells { Count = 1 };
                var firstHeaderMergedCellRef = new MergeCell { Reference = "A1:B1" };
                _mergeCells.Append(firstHeaderMergedCellRef);


                // caprionColumnWidth is the number of row-axis columns and columnWidth the number
                // of column-axis columns.
                _columnsSizes = new Columns();
                var caprionColumnWidth = pivotTableSource.GetLength(1);
                int columnWidth = pivotGridModel.columnsMembers.GetLength(1);
                // Row-axis columns 1 to caprionColumnWidth get width 30.
                if (hasRowParam)
                {
                    var col = new Column
                    {
                        Min = 1,
                        Max = Convert.ToUInt32(caprionColumnWidth),
                        Width = 30,
                        CustomWidth = true
                    };
                    _columnsSizes.Append(col);
                }

                // Column-axis columns follow the row-axis block with width 15; for example 2
                // row-axis and 5 column-axis columns give columns 3 to 7. When the sum is not
                // positive, Max falls back to 1.
                if (hasColumnParam)
                {
                    var col = new Column
                    {
                        Min = Convert.ToUInt32(caprionColumnWidth + 1),
                        Max = Convert.ToUInt32(caprionColumnWidth + columnWidth > 0 ? caprionColumnWidth + columnWidth : 1),
                        Width = 15,
                        CustomWidth = true
                    };
                    _columnsSizes.Append(col);
                }

                // The reader walks the template worksheet element by element and the writer
                // reproduces it, swapping in generated content for SheetData, MergeCells and
                // Columns. The row counter restarts at 1 because each call writes a fresh sheet.
                var openXmlReader = OpenXmlReader.Create(originalPart);
                var writer = OpenXmlWriter.Create(newPart);
                _currentRow = 1;
                while (openXmlReader.Read())
                {
                    // Only the start tag of SheetData triggers generation; its end tag needs
                    // nothing more because the generated block closes its own SheetData element.
                    if (openXmlReader.ElementType == typeof(SheetData))
                    {
                        if (!openXmlReader.IsEndElement)
                        {
                            writer.WriteStartElement(new SheetData());

                            // Two blank rows, rows 1 and 2, so the first content row is 3.
                            WriteEmptyStringToExcelFile(writer);
                            WriteEmptyStringToExcelFile(writer);

                            //Выводим активные фильтры
                            WriteActiveFilters(descriptions, hierarhies, writer, cellFormatForDatesId, tableWidth);
                            // Header lines follow the filters, and a blank separator row is added
                            // only when header text exists.
                            WriteHeaderOrFooter(header, writer, cellFormatForDatesId, tableWidth);
                            if (!string.IsNullOrEmpty(header)) WriteEmptyStringToExcelFile(writer);

                            var dataSrcColumnsCount = pivotTableSource.GetLength(1);

                            // Column-axis caption rows: each one begins with row-axis caption
                            // cells and then one cell per column-axis position.
                            for (int rowIndex = 0; rowIndex < cellCount; rowIndex++)
                            {
                                var row = new Row();
                                writer.WriteStartElement(row);
                                
                                for (int colIndex = 0; colIndex < dataSrcColumnsCount; colIndex++)
                                {
                                    var cell =
                                        new Cell
                                        {
                                            DataType = CellValues.InlineString,
                                            StyleIndex = cellFormatForDatesId
                                        };
                                    // Row-axis captions appear only in the first header row; the
                                    // header rows below it get empty cells in those columns.
                                    cell.Append(new InlineString(rowIndex == 0
                                        ? new Text(universalPivotGridProvider.ListCaptions[colIndex])
                                        : new Text(string.Empty)));
                                    writer.WriteElement(cell);
                                }

                                for (int colIndex = 0; colIndex < columnCount; colIndex++)
                                {
                                    var cell =
                                        new Cell
                                        {
                                            DataType = CellValues.InlineString,
                                            StyleIndex = cellFormatForHeaderId
                                        };
                                    var inlSt = new InlineString();
                                    // PivotTable holds the row-axis block in its first rowCount
                                    // columns, so the column-axis cell is read at colIndex +
                                    // rowCount; any entry that is not a RowColMember becomes an
                                    // empty cell with the plain axis style.
                                    if (pivotGridModel.PivotTable[rowIndex, colIndex + rowCount] is RowColMember rowColMember)
                                    {
                                        // The style is picked from the member's ShowLeftBorder and
                                        // ShowTopBorder flags, with a separate variant for the
                                        // last column. When both flags are false, none of the
                                        // three branches applies and the cell keeps the header
                                        // format.
                                        if (rowColMember.ShowLeftBorder && rowColMember.ShowTopBorder)
                                        {
                                            cell.StyleIndex = axisWithTopAndRightBoldBordersFormatId;
                                            if (colIndex == columnCount - 1)
                                                cell.StyleIndex = axisWithAllBoldBordersFormatId;
                                        }

                                        if (rowColMember.ShowLeftBorder && !rowColMember.ShowTopBorder)
                                        {
                                            cell.StyleIndex = axisWithRightBoldBordersFormatId;
                                            if (colIndex == columnCount - 1)
                                                cell.StyleIndex = axisWithLeftAndTopBoldBordersFormatId;
                                        }

                                        if (!rowColMember.ShowLeftBorder && rowColMember.ShowTopBorder)
                                        {
                                            cell.StyleIndex = axisWithBottomAndRightBoldBordersFormatId;
                                            if (colIndex == columnCount - 1)
                                                cell.StyleIndex = axisWithBottomAndLeftBoldBordersFormatId;
                                        }

                                        // Preserve keeps leading and trailing spaces in the
                                        // caption when Excel reads the text.
                                        inlSt.Append(new Text(rowColMember.Caption)
                                        {
                                            Space = SpaceProcessingModeValues.Preserve
                                        });
                                    }
                                    else
                                    {
                                        cell.StyleIndex = axisWithoutBoldBordersFormatId;
                                        inlSt.Append(new Text(string.Empty));

                                    }

                                    cell.Append(inlSt);
                                    writer.WriteElement(cell);
                                }

                                writer.WriteEndElement();
                                // Each header row advances the counter so that data-row merges
                                // start at the right row number.
                                _currentRow++;
                            }

                            var isFirstRow = true;
                            // Data rows: the row-axis member cells first, then one cell per data
                            // column of cellsData.
                            for (int rowIndex = 0; rowIndex < dataSrcRowCount; rowIndex++)
                            {
                                var row = new Row();
                                writer.WriteStartElement(row);

                                // The row-axis block is read at the same rowIndex as cellsData, so
                                // pivotTableSource needs at least dataSrcRowCount rows.
                                int properySrcColCount = pivotTableSource.GetLength(1);
                                for (int colIndex = 0; colIndex < properySrcColCount; colIndex++)
                                {
                                    UInt32Value styleIndex = cellFormatForHeaderId;
                                    var inlSt = new InlineString();
                                    if (pivotTableSource[rowIndex, colIndex] != null)
                                    {
                                        var rowColMember = pivotTableSource[rowIndex, colIndex];

                                        // Property members are written left-aligned with the dates
                                        // format; other members keep the grey header format.
                                        if (pivotTableSource[rowIndex, colIndex].IsProperty)
                                            styleIndex = cellFormatForDatesId;
                                        String spaceDrillDown = string.Empty;
                                        // Indentation is seven spaces per drill level; for example
                                        // depth 2 prefixes fourteen spaces, kept by the Preserve
                                        // setting.
                                        for (int i = 0; i < rowColMember.PivotDrillDepth; i++)
                                            spaceDrillDown += "       ";
                                        inlSt.Append(new Text(spaceDrillDown + rowColMember.Caption)
                                        {
                                            Space = SpaceProcessingModeValues.Preserve
                                        });
                                        // A member spanning several data rows is merged vertically
                                        // from the current row down; for example column index 0 at
                                        // row 10 with ChildrenSize 3 gives "A10:A12".
                                        if (rowColMember.ChildrenSize > 1)
                                        {
                                            var col = colIndex + 1;
                                            var firstRow = _currentRow;
                                            var lastRow = firstRow + rowColMember.ChildrenSize - 1;
                                            var colName = GetExcelColumnName(col);
                                            var mergedCellRef =
                                                colName + firstRow + ":" + colName + lastRow;
                                            var mergedCell = new MergeCell { Reference = mergedCellRef };
                                            _mergeCells.Append(mergedCell);
                                            _mergeCells.Count += 1;
                                        }
                                    }
                                    else
                                    {
                                        inlSt.Append(new Text(string.Empty));
                                    }

                                    var cell = new Cell { DataType = CellValues.InlineString, StyleIndex = styleIndex };
                                    cell.Append(inlSt); 
                                    writer.WriteElement(cell);
                                }

                                // level is the row member's index in its axis for this data row
                                // and stays 0 when the row has no lowest member recorded.
                                var level = 0;
                                if (cellSetDataProvider.Rows_Sorted_LowestMembers.ContainsKey(rowIndex))
                                {
                                    var item = cellSetDataProvider.Rows_Sorted_LowestMembers[rowIndex];
                                    level = item.MemberIndexInAxis;
                                }

                                for (int colIndex = 0; colIndex < dataSrcColCount; colIndex++)
                                {
                                    int colInd = 0;
                                    // colInd is the column member's axis index for this data
                                    // column and stays 0 when there are no column member items.
                                    if (universalPivotGridProvider._columnsMemberItems.Any())
                                        colInd = universalPivotGridProvider._columnsMemberItems[colIndex].Member.MemberIndexInAxis;
                                    CellInfo cellInfo = null;
                                    // The coordinates depend on which axes exist: both give
                                    // (colInd, level), columns only give (colInd, -1), and no axes
                                    // give (-1, -1). With rows only, no branch matches, cellInfo
                                    // stays null and the value is read from GetCellInfo(-1, -1)
                                    // below.
                                    if (hasRowParam && hasColumnParam != false)
                                    {
                                        cellInfo = cellSetDataProvider.GetCellInfo(colInd, level);
                                    }
                                    else if (hasColumnParam && !hasRowParam)
                                    {
                                        cellInfo = cellSetDataProvider.GetCellInfo(colInd, -1);
                                    }
                                    else if (!hasColumnParam && !hasRowParam)
                                    {
                                        cellInfo = cellSetDataProvider.GetCellInfo(-1, -1);
                                    }

                                    // When cellInfo is null, the cell at (-1, -1) supplies the
                                    // value.
                                    var cellValueData = cellInfo != null
                                        ? cellInfo.CellDescr.Value
                                        : cellSetDataProvider.GetCellInfo(-1, -1).CellDescr.Value;

                                    var valueStr = string.Empty;

                                    // Type and text default to "String" and empty when the cell
                                    // has no value.
                                    var cellDataValueType = "String";
                                    if (cellValueData.Value != null)
                                    {
                                        cellDataValueType = ExcelExportUtils.GetTypeForExcel(cellValueData.Value);
                                        valueStr = cellValueData.Value.ToString();
                                        // Commas are turned into dots so that the text keeps a dot
                                        // as decimal separator whatever the current culture
                                        // writes.
                                        valueStr = valueStr.Replace(',', '.');
                                    }

                                    var numberFormat = string.Empty;
                                    if (cellValueData.GetPropertyValue("FORMAT_STRING") != null)
                                    {
                                        numberFormat = cellValueData.GetPropertyValue("FORMAT_STRING").ToString();
                                    }

                                    // Currency values, and numbers without a FORMAT_STRING, take a
                                    // format derived from their display text by
                                    // ExcelExportUtils.GetNumberFormat.
                                    if (numberFormat == "Currency" || (string.IsNullOrEmpty(numberFormat) && cellDataValueType == "Number"))
                                    {
                                        numberFormat = ExcelExportUtils.GetNumberFormat(cellValueData.DisplayValue);
                                    }

                                    // For an error cell only valueStr, which goes to cmData, is
                                    // replaced; what is written to the sheet is still decided from
                                    // cellValueData below.
                                    if (cellValueData.IsError)
                                    {
                                        valueStr = CellValueData.ERROR;
                                    }

                                    // cmData carries the value and format into the
                                    // conditional-formatting calculation, which sets its
                                    // CellAppearance when a condition applies.
                                    var cmData = new Common.DataCellMember
                                    {
                                        Value = valueStr,
                                        DisplayValue = cellValueData.DisplayValue,
                                        CanUpdate = cellValueData.CanUpdate,
                                        NumberFormat = numberFormat
                                    };
                                    // cfId starts at the table-header format and cf at 0; the
                                    // check after the colour steps uses their equality to tell
                                    // whether a colour format was assigned.
                                    var cfId = cellFormatForTableHeaderId;
                                    var cf = (UInt32Value)0;
                                    var displayValue = new Text(cellValueData.DisplayValue);
                                    // A percent value that parses as a number gets a two-decimal
                                    // percent format, so for example 0.1234 displays as 12.34%.
                                    if (numberFormat == "Percent" && cellValueData.Value != null &&
                                        DoubleTryParse(cellValueData.Value.ToString(), out var result))
                                    {
                                        numberFormat = "#,##0.00%";
                                        displayValue = new Text(result.ToString("0.00"));
                                    }

                                    // Sparkline and any format that ExcelExportUtils.IsValidFormat
                                    // rejects are reduced to an empty format code.
                                    if (string.Compare(numberFormat, "Sparkline", StringComparison.Ordinal) == 0) numberFormat = string.Empty;
                                    
                                    if (!ExcelExportUtils.IsValidFormat(numberFormat)) numberFormat = string.Empty;
                                    var numberFormatDescriptor = new NumberFormatDescriptor { FormatCode = numberFormat };
                                    // Every data cell gets a custom number format id, the empty
                                    // code included; identical codes share one entry through the
                                    // cache.
                                    var customNumberFormatId = AddCustomNumberFormat(numberFormatDescriptor, stylesPart);

                                    var svi = true;
                                    // Выводим цвета фона и шрифта которые могли прийти с самой ячейкой
                                    if (svi)
                                    {
                                        var cellFormatDescriptor = new CellFormatDescriptor();
                                        CellDataAppearance cellAppearance = new CellDataAppearance();
                                        // Colours carried by the cube cell itself become a cell
                                        // format only when at least one of them was set; a missing
                                        // colour stays null and leaves the default font or fill.
                                        InitCellAppearanceFromCubeData(cellAppearance, cellValueData);
                                        if (cellAppearance.BackColor != null || cellAppearance.ForeColor != null)
                                        {
                                            cellFormatDescriptor.BackColor = ConvertToHexString(cellAppearance.BackColor);
                                            cellFormatDescriptor.ForeColor = ConvertToHexString(cellAppearance.ForeColor);
                                            cellFormatDescriptor.NumberFormatId = customNumberFormatId;

                                            cf = AddCellFormat(cellFormatDescriptor, stylesPart);
                                            if (cf != null) cfId = cf;
                                        }
                                    }

                                    //Выводим цвета фона и шрифта которые могли прийти от условного оформления
                                    if (isFirstRow)
                                    {
                                        var cellFormatDescriptor = new CellFormatDescriptor();
                                        // Conditional formatting runs after the cube colours, so
                                        // when it produces an appearance its format replaces the
                                        // one set just above.
                                        universalPivotGridProvider.CalculateCustomCellCondidtions(cellInfo, cmData);
                                        if (cmData.CellAppearance != null)
                                        {
                                            cellFormatDescriptor.BackColor = ConvertToHexString(cmData.CellAppearance.BackColor);
                                            cellFormatDescriptor.ForeColor = ConvertToHexString(cmData.CellAppearance.ForeColor);
                                            cellFormatDescriptor.NumberFormatId = customNumberFormatId;
                                            cf = AddCellFormat(cellFormatDescriptor, stylesPart);
                                            if (cf != null) cfId = cf;
                                        }
                                    }

                                    // When neither colour step assigned a format, cfId still
                                    // differs from cf, and the cell gets a plain format holding
                                    // only its number format, with the default Tahoma font, border
                                    // and right alignment.
                                    if (cfId != cf)
                                    {
                                        cfId = AddCellFormat(new CellFormatDescriptor { NumberFormatId = customNumberFormatId }, stylesPart);
                                    }

                                    var dataCell = new Cell
                                    {
                                        DataType = CellValues.InlineString,
                                        StyleIndex = cfId
                                    };
                                    // A cell without a value is written as inline text when its
                                    // display text is not empty, otherwise as a cell with no
                                    // content that keeps only its style.
                                    if (cellValueData.Value == null)
                                    {
                                        if (!string.IsNullOrEmpty(cellValueData.DisplayValue))
                                        {
                                            var dataInlSt = new InlineString();
                                            dataInlSt.AppendChild(displayValue);
                                            dataCell.Append(dataInlSt);
                                        }
                                    }
                                    else if (DoubleTryParse(cellValueData.Value.ToString(), out var d2))
                                    {
                                        // Numeric text is written as a real number in invariant
                                        // form, so Excel applies the custom number format to it
                                        // instead of showing the display text.
                                        dataCell.DataType = CellValues.Number;
                                        var cellValue = new CellValue
                                        {
                                            Text = d2.ToString(CultureInfo.InvariantCulture)
                                        };
                                        dataCell.Append(cellValue);
                                    }
                                    else if (cellDataValueType == "DateTime")
                                    {
                                        // Dates are written as ISO 8601 text in the sortable "s"
                                        // pattern with the Date cell type.
                                        dataCell.DataType = CellValues.Date;
                                        dataCell.Append(new CellValue { Text = Convert.ToDateTime(cellValueData.Value).ToString("s", CultureInfo.InvariantCulture) });
                                    }
                                    else
                                    {
                                        // Any other value falls back to its display text as an
                                        // inline string.
                                        var dataInlSt = new InlineString();
                                        dataInlSt.AppendChild(displayValue);
                                        dataCell.Append(dataInlSt);
                                    }

                                    writer.WriteElement(dataCell);
                                }

                                writer.WriteEndElement();
                                // Each data row advances the counter, which the next row's
                                // vertical merges depend on.
                                _currentRow++;
                            }

                            // The footer mirrors the header: a blank separator row only when
                            // footer text exists, then its lines.
                            if (!string.IsNullOrEmpty(footer)) WriteEmptyStringToExcelFile(writer);

                            WriteHeaderOrFooter(footer, writer, cellFormatForDatesId, tableWidth);


                            // Closes the generated SheetData element.
                            writer.WriteEndElement();
                        }
                    }
                    else if (openXmlReader.ElementType == typeof(MergeCells))
                    {
                        if (!openXmlReader.IsEndElement)
                        {
                            // The template's merges are replaced by the gathered list; they are
                            // written only when the template sheet has a MergeCells element, since
                            // no other branch emits them.
                            writer.WriteStartElement(new MergeCells { Count = _mergeCells.Count });
                            foreach (OpenXmlElement reader in _mergeCells)
                            {
                                writer.WriteElement(reader);
                            }

                            writer.WriteEndElement();
                        }
                    }
                    else if (openXmlReader.ElementType == typeof(MergeCell))
                    {
                    }
                    else if (openXmlReader.ElementType == typeof(Row))
                    {
                        //ничего не  делаем 
                    }
                    else if (openXmlReader.ElementType == typeof(Cell))
                    {
                    }
                    else if (openXmlReader.ElementType == typeof(CellValue))
                    {
                    }
                    else if (openXmlReader.ElementType == typeof(Columns))
                    {
                        // The template's column definitions are replaced by the computed widths;
                        // when there are none, nothing is written and the template's Columns
                        // element is dropped, because its Column children are skipped as well.
                        if (!openXmlReader.IsEndElement)
                        {
                            if (_columnsSizes.Any())
                            {
                                writer.WriteStartElement(new Columns());
                                foreach (OpenXmlElement col in _columnsSizes) writer.WriteElement(col);

                                writer.WriteEndElement();
                            }
                        }
                    }
                    else if (openXmlReader.ElementType == typeof(Column))
                    {
                    }
                    else
                    {
                        // Every other element is copied through, start and end tags paired, so the
                        // template's sheet properties and page settings survive.
                        if (openXmlReader.IsStartElement)
                            writer.WriteStartElement(openXmlReader);

                        else if (openXmlReader.IsEndElement)
                            writer.WriteEndElement();
                    }
                }

                // Both are closed before the sheet entry is changed so that the new part's content
                // is complete.
                openXmlReader.Close();
                writer.Close();
                // The Sheet entry that pointed to the template part is redirected to the new part
                // and renamed after the cube; the original part is then deleted, so the workbook
                // keeps one sheet in the same position.
                var sheet = document.WorkbookPart
                    .Workbook.Descendants<Sheet>()
                    .First(s => s.Id.Value.Equals(origninalSheetId));
                sheet.Id.Value = newSheetId;
                sheet.Name = cellSetDataProvider.CellSet_Description.CubeName;
                document.WorkbookPart.DeletePart(originalPart);
            }

            // The bytes are read after the using block has closed the document, which saves its
            // changes into the stream.
            return stream.ToArray();
        }

       
        /// <summary>
        /// Writes a localized caption row and then one row per filter, with the hierarchy in column
        /// A and the description merged across columns B to tableWidth, followed by a blank row.
        /// Nothing is written when either list is null or there are no descriptions. hierarhies is
        /// read at each description's index, so it must be at least as long as descriptions.
        /// </summary>
        private void WriteActiveFilters(List<string> descriptions, List<string> hierarhies, OpenXmlWriter writer,
            UInt32Value filterStyleId, int tableWidth)
        {
            if (descriptions != null && hierarhies != null && descriptions.Any())
            {
                writer.WriteStartElement(new Row());
                var cell = new Cell
                {
                    DataType = CellValues.InlineString,
                    StyleIndex = filterStyleId
                };

                var inlSt = new InlineString();
                var t = new Text(Localization.MdxDesigner_ActiveFilters);
                inlSt.AppendChild(t);

                cell.Append(inlSt);

                writer.WriteElement(cell);

                writer.WriteEndElement();
                // The caption row occupies a row number of its own, so the counter moves before
                // the filter rows compute their merges.
                _currentRow++;
                for (int index = 0; index < descriptions.Count; index++)
                {
                    var h = hierarhies[index];
                    var d = descriptions[index];

                    writer.WriteStartElement(new Row());
                    var cell1 = new Cell
                    {
                        DataType = CellValues.InlineString,
                        StyleIndex = filterStyleId
                    };
                    var inlSt1 = new InlineString();
                    var t1 = new Text(h);
                    inlSt1.AppendChild(t1);
                    cell1.Append(inlSt1);
                    writer.WriteElement(cell1);

                    var cell2 = new Cell
                    {
                        DataType = CellValues.InlineString,
                        StyleIndex = filterStyleId
                    };

                    var inlSt2 = new InlineString();
                    var t2 = new Text(d);
                    inlSt2.AppendChild(t2);

                    cell2.Append(inlSt2);

                    writer.WriteElement(cell2);

                    // Blank styled cells fill columns C to tableWidth so the merged range has
                    // bordered cells behind it.
                    for (var i = 3; i <= tableWidth; i++)
                    {
                        var cell3 = new Cell
                        {
                            DataType = CellValues.InlineString,
                            StyleIndex = filterStyleId
                        };

                        var inlSt3 = new InlineString();
                        inlSt3.AppendChild(new Text(string.Empty));

                        cell3.Append(inlSt3);

                        writer.WriteElement(cell3);
                    }

                    // For example tableWidth 5 at row 4 gives the merge "B4:E4".
                    var start = GetExcelColumnName(2) + _currentRow;
                    var end = GetExcelColumnName(tableWidth) + _currentRow;
                    var mergedCellref = start + ":" + end;
                    var xlMergedCell = new MergeCell { Reference = mergedCellref };
                    _mergeCells.Append(xlMergedCell);
                    _mergeCells.Count += 1;

                    writer.WriteEndElement();
                    _currentRow++;
                }

                WriteEmptyStringToExcelFile(writer);
            }
        }

        /// <summary>
        /// Splits the text on line feeds and writes each non-empty line as one row merged across
        /// columns A to tableWidth; for example tableWidth 4 at row 6 gives "A6:D6". Empty parts,
        /// such as those from consecutive line feeds, produce no row, and null or empty text writes
        /// nothing.
        /// </summary>
        private void WriteHeaderOrFooter(string header, OpenXmlWriter writer, UInt32Value filterStyleId, int tableWidth)
        {
            if (!string.IsNullOrEmpty(header))
            {
                var regex = new Regex("\n");
                var parts = regex.Split(header);
                foreach (var strin in parts)
                {
                    if (!string.IsNullOrEmpty(strin))
                    {
                        writer.WriteStartElement(new Row());
                        var cell1 = new Cell
                        {
                            DataType = CellValues.InlineString,
                            StyleIndex = filterStyleId
                        };

                        var inlSt1 = new InlineString();
                        var t1 = new Text(strin);
                        inlSt1.AppendChild(t1);

                        cell1.Append(inlSt1);

                        writer.WriteElement(cell1);

                        // Cells from column B to tableWidth are blank styled cells that sit under
                        // the merge.
                        for (int i = 2; i <= tableWidth; i++)
                        {
                            var cell3 = new Cell
                            {
                                DataType = CellValues.InlineString,
                                StyleIndex = filterStyleId
                            };

                            var inlSt3 = new InlineString();
                            inlSt3.AppendChild(new Text(string.Empty));

                            cell3.Append(inlSt3);

                            writer.WriteElement(cell3);
                        }

                        var start = GetExcelColumnName(1) + _currentRow;
                        var end = GetExcelColumnName(tableWidth) + _currentRow;
                        var mergedCellref = start + ":" + end;
                        var xlMergedCell = new MergeCell { Reference = mergedCellref };
                        _mergeCells.Append(xlMergedCell);
                        _mergeCells.Count += 1;

                        writer.WriteEndElement();
                        _currentRow++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the cube's BACK_COLOR and FORE_COLOR cell properties; each one is applied only
        /// when its text parses as an Int32, and otherwise the matching appearance colour is left
        /// unset.
        /// </summary>
        private void InitCellAppearanceFromCubeData(CellDataAppearance appearance, CellValueData cellValueData)
        {
            const string backColor = "BACK_COLOR";
            const string foreColor = "FORE_COLOR";

            var backColorObj = cellValueData.GetPropertyValue(backColor);
            var foreColorObj = cellValueData.GetPropertyValue(foreColor);

            if (backColorObj != null)
            {
                if (Int32.TryParse(backColorObj.ToString(), out var backColorInt))
                {
                    var color = Color.FromInt(backColorInt);
                    appearance.BackColor = color;
                }
            }

            if (foreColorObj != null)
            {
                if (Int32.TryParse(foreColorObj.ToString(), out var foreColorInt))
                {
                    var color = Color.FromInt(foreColorInt);
                    appearance.ForeColor = color;
                }
            }
        }

        /// <summary>
        /// Writes an empty row and advances the counter, keeping later merge references aligned
        /// with Excel's row positions.
        /// </summary>
        private void WriteEmptyStringToExcelFile(OpenXmlWriter writer)
        {
            writer.WriteStartElement(new Row());
            writer.WriteEndElement();
            _currentRow++;
        }

        /// <summary>
        /// Appends a cell format that combines the given border with font 1, fill 2, top alignment
        /// and wrapping, and returns its index in CellFormats.
        /// </summary>
        private UInt32Value AddAxisFormat(UInt32Value borderId, WorkbookStylesPart stylesPart)
        {
            var axisCellFormat = new CellFormat
            {
                NumberFormatId = 0,
                FontId = 1,
                FillId = 2,
                BorderId = borderId,
                FormatId = 0,
                ApplyFont = true,
                ApplyFill = true,
                ApplyAlignment = true
            };
            var axisCellAlignment = new Alignment
            {
                Vertical = VerticalAlignmentValues.Top,
                WrapText = true
            };
            axisCellFormat.Append(axisCellAlignment);
            var axisCellFormatId = stylesPart.Stylesheet.CellFormats.Count;
            stylesPart.Stylesheet.CellFormats.Append(axisCellFormat);
            stylesPart.Stylesheet.CellFormats.Count += 1;
            return axisCellFormatId;
        }

        /// <summary>
        /// Appends a border where each flag that is true gives a thin edge and each other edge has
        /// no style, and returns its index in Borders.
        /// </summary>
        private UInt32Value AddBorderFormat(Boolean useLeft, Boolean useRight, Boolean useTop, Boolean useBottom,
            WorkbookStylesPart stylesPart)
        {
            var emptyCellWithoutBoldBorders = new Border();
            var emptyCellWithoutBoldBordersLeftBorder = new LeftBorder();
            if (useLeft) emptyCellWithoutBoldBordersLeftBorder.Style = BorderStyleValues.Thin;
            var emptyCellWithoutBoldBordersRightBorder = new RightBorder();
            if (useRight) emptyCellWithoutBoldBordersRightBorder.Style = BorderStyleValues.Thin;
            var emptyCellWithoutBoldBordersTopBorder = new TopBorder();
            if (useTop) emptyCellWithoutBoldBordersTopBorder.Style = BorderStyleValues.Thin;
            var emptyCellWithoutBoldBordersBottomBorder = new BottomBorder();
            if (useBottom) emptyCellWithoutBoldBordersBottomBorder.Style = BorderStyleValues.Thin;
            var emptyCellWithoutBoldBordersDiagonalBorder = new DiagonalBorder();
            emptyCellWithoutBoldBorders.Append(emptyCellWithoutBoldBordersLeftBorder);
            emptyCellWithoutBoldBorders.Append(emptyCellWithoutBoldBordersRightBorder);
            emptyCellWithoutBoldBorders.Append(emptyCellWithoutBoldBordersTopBorder);
            emptyCellWithoutBoldBorders.Append(emptyCellWithoutBoldBordersBottomBorder);
            emptyCellWithoutBoldBorders.Append(emptyCellWithoutBoldBordersDiagonalBorder);
            var emptyCellWithoutBoldBordersBorderId = stylesPart.Stylesheet.Borders.Count;
            stylesPart.Stylesheet.Borders.Append(emptyCellWithoutBoldBorders);
            stylesPart.Stylesheet.Borders.Count += 1;
            return emptyCellWithoutBoldBordersBorderId;
        }

        /// <summary>
        /// Returns the cached format when an equal descriptor was added before. Otherwise a fore
        /// colour adds a new Tahoma font in that colour, a back colour adds a new solid fill, and a
        /// format with the thin border and right alignment is appended. The id is stored on the
        /// descriptor, which is then cached, so a later lookup returns the same id.
        /// </summary>
        private UInt32Value AddCellFormat(CellFormatDescriptor descriptor, WorkbookStylesPart stylesPart)
        {
            // ReSharper disable once UseNullPropagation
            var foundDescriptor = FindCellFormatDescriptor(descriptor);
            if (foundDescriptor != null)
            {
                return foundDescriptor.CellFormatId;
            }

            var fontId = _tahomaFontId;
            // Fill 0 is the stylesheet's first fill, used when no back colour is given.
            UInt32Value fillId = 0;
            if (descriptor.ForeColor != null)
            {
                // Tahoma font initialization
                var fonstSize = new FontSize { Val = 8 };
                var color = new DocumentFormat.OpenXml.Spreadsheet.Color { Rgb = descriptor.ForeColor };
                var fontName = new FontName { Val = "Tahoma" };
                var fontFamilyNumbering = new FontFamilyNumbering { Val = 2 };
                var fontCharSet = new FontCharSet { Val = 204 };
                var font = new Font();

                font.Append(fonstSize);
                font.Append(color);
                font.Append(fontName);
                font.Append(fontFamilyNumbering);
                font.Append(fontCharSet);

                stylesPart.Stylesheet.Fonts.Append(font);
                fontId = stylesPart.Stylesheet.Fonts.Count;
                stylesPart.Stylesheet.Fonts.Count += 1;
                // End font initialization
            }

            if (descriptor.BackColor != null)
            {
                var fill = new Fill();
                var patternFill = new PatternFill { PatternType = PatternValues.Solid };
                var foregroundColor = new ForegroundColor { Rgb = descriptor.BackColor };
                var backgroundColor = new BackgroundColor { Indexed = 64 };
                patternFill.Append(foregroundColor);
                patternFill.Append(backgroundColor);
                fill.Append(patternFill);
                stylesPart.Stylesheet.Fills.Append(fill);
                fillId = stylesPart.Stylesheet.Fills.Count;
                stylesPart.Stylesheet.Fills.Count += 1;
            }

            var cellFormat = new CellFormat
            {
                NumberFormatId = descriptor.NumberFormatId,
                FontId = fontId,
                FillId = fillId,
                BorderId = _cellBorderStyleId,
                FormatId = 0,
                ApplyFont = true,
                ApplyNumberFormat = true,
                ApplyBorder = true,
                ApplyFill = true,
                ApplyAlignment = true
            };
            var alignment = new Alignment
            {
                Vertical = VerticalAlignmentValues.Top,
                Horizontal = HorizontalAlignmentValues.Right
            };
            cellFormat.Append(alignment);

            var cellFormatId = stylesPart.Stylesheet.CellFormats.Count;
            stylesPart.Stylesheet.CellFormats.Append(cellFormat);
            stylesPart.Stylesheet.CellFormats.Count += 1;
            descriptor.CellFormatId = cellFormatId;
            CellFormatDescriptors.Add(descriptor);
            return cellFormatId;
        }

        /// <summary>
        /// Returns the id of a cached format with the same FormatCode. Otherwise it appends a
        /// NumberingFormat whose id is 164 plus the current count, so the first is 164 and the
        /// second 165, and caches it.
        /// </summary>
        private UInt32Value AddCustomNumberFormat(NumberFormatDescriptor descriptor, WorkbookStylesPart stylesPart)
        {
            var foundDescriptor = FindNumberFormatDescriptor(descriptor);
            if (foundDescriptor != null)
            {
                return foundDescriptor.NumberFormatId;
            }

            var numberFormatId = (UInt32Value)(164 + stylesPart.Stylesheet.NumberingFormats.Count);
            var numberingFormat = new NumberingFormat
            {
                FormatCode = descriptor.FormatCode,
                NumberFormatId = numberFormatId
            };
            stylesPart.Stylesheet.NumberingFormats.Append(numberingFormat);
            stylesPart.Stylesheet.NumberingFormats.Count += 1;

            descriptor.NumberFormatId = numberFormatId;
            NumberFormatDescriptors.Add(descriptor);
            return numberFormatId;
        }

        /// <summary>
        /// Builds the ARGB hex form that the stylesheet's Rgb attributes take, with opaque alpha;
        /// for example R 255, G 128, B 0 gives "FFFF8000". A null colour returns null, which
        /// AddCellFormat treats as no colour.
        /// </summary>
        private static String ConvertToHexString(Color color)
        {
            if (color != (Color)null)
            {
                return "FF" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            }

            return null;
        }

        /// <summary>
        /// Removes spaces, turns commas into dots, then keeps only the last dot as the decimal
        /// point before parsing with the invariant culture. For example "1.234.567,89" becomes
        /// "1234567.89", and a single comma is read as the decimal point, so "1,234" gives 1.234.
        /// </summary>
        private static bool DoubleTryParse(string input, out Double result)
        {
            var resultString = input.Trim().Replace(" ", "").Replace(",", ".");
            string[] strs = resultString.Split('.');
            if (strs.Count() > 1)
            {
                resultString = string.Join("", strs.Take(strs.Count() - 1).ToArray());
                resultString = string.Format("{0}.{1}", resultString, strs.Last());
            }
            return Double.TryParse(resultString, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Finds a cached format by CellFormatDescriptor.Compare; returns null when none matches.
        /// </summary>
        private CellFormatDescriptor FindCellFormatDescriptor(CellFormatDescriptor descriptor)
        {
            return CellFormatDescriptors.FirstOrDefault(descriptor.Compare);
        }

        /// <summary>
        /// Finds a cached number format by exact FormatCode match; returns null when none matches.
        /// </summary>
        private NumberFormatDescriptor FindNumberFormatDescriptor(NumberFormatDescriptor descriptor)
        {
            return NumberFormatDescriptors.FirstOrDefault(nf => nf.FormatCode == descriptor.FormatCode);
        }

        /// <summary>
        /// Turns a one-based column number into Excel letters in bijective base 26: 26 gives "Z",
        /// and 28 gives "B" first, then (28 - 1) / 26 = 1 gives "A", so the result is "AB". Zero or
        /// a negative number returns an empty string.
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            var dividend = columnNumber;
            var columnName = string.Empty;
            while (dividend > 0)
            {
                var modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo) + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }
    }
}
