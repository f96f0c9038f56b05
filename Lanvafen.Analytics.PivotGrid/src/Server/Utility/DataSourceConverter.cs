/*
 * Converts a client-side pivot cell set into an OLAP CellSetData for export. ToExportedCellSetData
 * converts the column axis as axis 0 and the row axis as axis 1, skipping either one if it is
 * absent, and then converts the cell grid against the new data source. ConvertAxis maps
 * hierarchies, positions and members, and it finds each member's hierarchy from the slot the
 * member holds in a position tuple. ConvertCells walks the cell grid row by row and gives each
 * cell a running ordinal. It also turns each cell's colour strings into integer colour values
 * through HtmlToInt or HexToInt.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Axis = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.Axis;
using Cells = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.Cells;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    /// <summary>
    /// Преобразователь источников данных
    /// </summary>
    public static class DataSourceConverter
    {
        /// <summary>
        /// Преобразует клиентский источник данных в источник для экспорта
        /// </summary>
        /// <param name="cubeName">Имя куба</param>
        /// <param name="clientDataSource">Клиентский источник данных</param>
        /// <returns>Экспортированный источник</returns>
        public static CellSetData ToExportedCellSetData(string cubeName, Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.CellSetData clientDataSource)
        {
            var ds = new CellSetData { CubeName = cubeName };
            // Axis numbers come from the axis role, not from how many axes are added. If Columns
            // is null, the row axis still has AxisNum 1 but is the first entry in Axes.
            var columnsAxisData = ConvertAxis(0, clientDataSource.Columns);
            var rowsAxisData = ConvertAxis(1, clientDataSource.Rows);

            if (columnsAxisData != null)
            {
                ds.Axes.Add(columnsAxisData);
            }

            if (rowsAxisData != null)
            {
                ds.Axes.Add(rowsAxisData);
            }

            // Cells are added after both axes and use ds as their owner, so they are built against
            // the finished axis list.
            ds.Cells.AddRange(ConvertCells(clientDataSource.Cells, ds));
            return ds;
        }

        /// <summary>
        /// Преобразует клиентские ячейки в экпортированые
        /// </summary>
        /// <param name="cells">Ячейки</param>
        /// <param name="owner">Источник, к которому будут прикреплены ячейки</param>
        private static List<CellData> ConvertCells(Cells cells, CellSetData owner)
        {
            // Values, DisplayValues, BackColors, ForeColors and FormatStrings are read as parallel
            // jagged grids indexed [i][j]. Each of them must have at least the shape of Values.
            var result = new List<CellData>();

            // Ordinals run row-major from 0 across the whole grid. With Values shaped 2×3, cell
            // [1][0] gets ordinal 3.
            var oridinalInteger = 0;
            for (var i = 0; i < cells.Values.Count; i++)
            {
                for (var j = 0; j < cells.Values[i].Count; j++)
                {
                    var properies = new PropertyCollection();
                    var backColor = cells.BackColors[i][j].ToString();
                    if (!String.IsNullOrEmpty(backColor))
                    {
                        // Any colour string that contains "rgba" goes to HtmlToInt. Every other
                        // non-empty string must be in "#RRGGBB" form, or HexToInt throws
                        // InvalidOperationException.
                        properies.SetPropertyValue("BACK_COLOR", backColor.Contains("rgba") ? HtmlToInt(backColor) : HexToInt(backColor));
                    }

                    var foreColor = cells.ForeColors[i][j].ToString();
                    if (!String.IsNullOrEmpty(foreColor))
                    {
                        properies.SetPropertyValue("FORE_COLOR", foreColor.Contains("rgba") ? HtmlToInt(foreColor) : HexToInt(foreColor));
                    }

                    var formatString = cells.FormatStrings[i][j].ToString();
                    if (!String.IsNullOrEmpty(formatString))
                    {
                        properies.SetPropertyValue("FORMAT_STRING", formatString);
                    }

                    // The property collection holds only the entries whose source strings were
                    // non-empty, so a cell with no colours and no format gets an empty collection.
                    var cellData = new CellData(owner, oridinalInteger, new CellValueData(cells.Values[i][j], cells.DisplayValues[i][j].ToString(), properies));
                    oridinalInteger++;
                    result.Add(cellData);
                }
            }

            return result;
        }

        /// <summary>
        /// Парсит цвет в формате html и возвращает его в виде константы Int32 для OLAP
        /// </summary>
        /// <returns>константа Int32</returns>
        private static int HtmlToInt(string strHtml)
        {
            // Removing "rgba(" and ")" leaves the comma list. Take(3) then drops the alpha part,
            // and int.Parse accepts the spaces around each number.
            var colorStr = strHtml.Replace("rgba(", string.Empty).Replace(")", string.Empty);
            var color = colorStr.Split(',').Take(3).Select(int.Parse).ToArray();
            // Red goes into the low byte and blue into the high byte. For example, "rgba(255, 128,
            // 0, 0.5)" gives (0<<16)+(128<<8)+255 = 33023.
            return (color[2] << 16) + (color[1] << 8) + color[0];
        }

        /// <summary>
        /// Парсим цвет в hex формате и возвращает его в виде константы Int32 для OLAP
        /// </summary>
        /// <returns>константа Int32</returns>
        private static int HexToInt(string strHex)
        {
            // Only the seven-character "#RRGGBB" form is accepted; a three-digit form such as
            // "#F80" or a colour name throws.
            if (!strHex.StartsWith("#") || strHex.Length != 7) 
                throw new InvalidOperationException();

            var r = byte.Parse(strHex.Substring(1, 2), NumberStyles.HexNumber);
            var g = byte.Parse(strHex.Substring(3, 2), NumberStyles.HexNumber);
            var b = byte.Parse(strHex.Substring(5, 2), NumberStyles.HexNumber);
            // The byte order is the same as in HtmlToInt, so "#FF8000" also gives 0x0080FF =
            // 33023.
            return (b << 16) | (g << 8) | r;
        }

        /// <summary>
        /// Преобразует клиентскую ось в экспортированную
        /// </summary>
        /// <param name="index">Индекс создаваемой оси</param>
        /// <param name="axis">Клиентская ось</param>
        /// <returns>Экспортированная ось</returns>
        private static AxisData ConvertAxis(byte index, Axis axis)
        {
            // A missing axis or a missing hierarchy list returns null, and the caller then skips
            // the axis instead of adding an empty one.
            if (axis == null || axis.Hierarchies == null)
            {
                return null;
            }

            var axisData = new AxisData { AxisNum = index };

            foreach (var hierarchy in axis.Hierarchies)
            {
                // The hierarchy caption fills two of the arguments, and the two middle arguments
                // are left empty.
                axisData.Hierarchies.Add(new HierarchyDescription(hierarchy.UniqueName, hierarchy.Caption, string.Empty, string.Empty, hierarchy.Caption));
            }

            // Maps each member unique name to the hierarchy at the tuple slot where that member
            // appears. If the same name appears in a later position, the later entry overwrites
            // the earlier one.
            var hierarchiesByMember = new Dictionary<string, HierarchyDescription>();
            foreach (var position in axis.Positions)
            {
                var positionData = new PositionData();
                for (var i = 0; i < position.Positions.Count; i++)
                {
                    var pmd = position.Positions[i];
                    var id = pmd.Id;
                    // The i-th member of a tuple belongs to the i-th hierarchy, so a tuple longer
                    // than Hierarchies indexes past its end.
                    hierarchiesByMember[axis.Members[id].UniqueName] = axisData.Hierarchies[i];
                    positionData.Members.Add(new PositionMemberData(id));
                }
                axisData.Positions.Add(positionData);
            }

            foreach (var member in axis.Members)
            {
                // Each member must appear in at least one position, or the hierarchiesByMember
                // lookup throws KeyNotFoundException. PARENT_UNIQUE_NAME is added to the
                // properties first.
                var memberData = new Lanvafen.Olap.Core.Data.MemberData
                {
                    Caption = member.Value.Caption,
                    LevelDepth = member.Value.LevelDepth,
                    UniqueName = member.Value.UniqueName,
                    HierarchyUniqueName = hierarchiesByMember[member.Value.UniqueName].Caption,
                    MemberProperties = new Dictionary<string, PropertyData> { { "PARENT_UNIQUE_NAME", new PropertyData("PARENT_UNIQUE_NAME", member.Value.ParentUniqueName) } }
                };

                if (member.Value.MemberProperties != null)
                {
                    foreach (var memberProperty in member.Value.MemberProperties)
                    {
                        // Dictionary.Add throws ArgumentException when a member property repeats a
                        // name already in the dictionary, and that includes PARENT_UNIQUE_NAME.
                        memberData.MemberProperties.Add(memberProperty.Name, new PropertyData(memberProperty.Name, memberProperty.Value));
                    }    
                }
                    
                
                // Each member keeps its client dictionary key, which is the id that
                // PositionMemberData refers to.
                axisData.Members.Add(member.Key, memberData);
            }
            return axisData;
        }
    }
}
