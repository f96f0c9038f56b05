using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.Utility;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// The answer of a grid query as the client receives it (and sends it back for export): the
    /// columns axis, the rows axis (null when the query has fewer axes) and the cells.
    /// </summary>
    public class CellSetData
    {
        [JsonProperty("columns")]
        public Axis Columns { get; set; }

        [JsonProperty("rows")]
        public Axis Rows { get; set; }

        [JsonProperty("cells")]
        public Cells Cells { get; set; }

        /// <summary>
        /// The sum of the values of each row; null unless the visual calculations hold RowTotal.
        /// </summary>
        [JsonProperty("rowTotals")]
        public List<double?> RowTotals { get; set; }

        [JsonProperty("rowTotalCaption")]
        public string RowTotalCaption { get; set; }

        /// <summary>
        /// The sum of the values of each column; null unless the visual calculations hold
        /// ColumnTotal.
        /// </summary>
        [JsonProperty("columnTotals")]
        public List<double?> ColumnTotals { get; set; }

        [JsonProperty("columnTotalCaption")]
        public string ColumnTotalCaption { get; set; }

        public void RefreshDataTransferObjects(bool isEnabledWhatIfAnalysis)
        {
            RefreshDataTransferObjects(isEnabledWhatIfAnalysis, null, null);
        }

        /// <summary>
        /// Builds what goes to the client from the axes' AnalysisPositions and the MatrixCells, in
        /// their present order; the totals take their captions from clientRM.
        /// </summary>
        public void RefreshDataTransferObjects(bool isEnabledWhatIfAnalysis, AdditionalVisualCalculations visualCalculations, ResourceManager clientRM)
        {
            RefreshAxis(Columns);
            RefreshAxis(Rows);

            var matrix = Cells.MatrixCells;
            Cells.Values = Select(matrix, cell => cell.Value);
            Cells.DisplayValues = Select(matrix, cell => cell.FormattedValue ?? string.Empty);
            Cells.FormatStrings = Select(matrix, cell => Convert.ToString(GetProperty(cell, "FORMAT_STRING")));
            Cells.BackColors = Select(matrix, cell => ToColor(GetProperty(cell, "BACK_COLOR")));
            Cells.ForeColors = Select(matrix, cell => ToColor(GetProperty(cell, "FORE_COLOR")));
            // The lowest bit of UPDATEABLE allows the write-back of the cell.
            Cells.CanUpdate = isEnabledWhatIfAnalysis
                ? Select(matrix, cell => (Convert.ToInt64(GetProperty(cell, "UPDATEABLE")) & 1) == 1)
                : null;

            if (visualCalculations != null && visualCalculations.Contains(AdditionalVisualCalculationsType.RowTotal))
            {
                RowTotals = Cells.Values.Select(Sum).ToList();
                RowTotalCaption = clientRM.GetString("ContextMenu_CalculationRowTotal");
            }
            if (visualCalculations != null && visualCalculations.Contains(AdditionalVisualCalculationsType.ColumnTotal))
            {
                var columnCount = Cells.Values.Count == 0 ? 0 : Cells.Values[0].Count;
                ColumnTotals = Enumerable.Range(0, columnCount).Select(j => Sum(Cells.Values.Select(row => row[j]))).ToList();
                ColumnTotalCaption = clientRM.GetString("ContextMenu_CalculationColumnTotal");
            }
        }

        /// <summary>
        /// A member gets its key where the axis first reaches it, so a member shared by several
        /// positions is written once.
        /// </summary>
        private static void RefreshAxis(Axis axis)
        {
            if (axis == null)
                return;

            axis.Positions = new List<AxisPosition>();
            axis.Members = new Dictionary<int, MemberDataExtended>();
            var keys = new Dictionary<string, int>();
            foreach (var analysisPosition in axis.AnalysisPositions ?? new List<List<WrapperAnalysisMember>>())
            {
                var position = new AxisPosition();
                for (var i = 0; i < analysisPosition.Count; i++)
                {
                    var member = analysisPosition[i];
                    int key;
                    if (!keys.TryGetValue(member.UniqueName, out key))
                    {
                        key = keys.Count;
                        keys.Add(member.UniqueName, key);
                        axis.Members.Add(key, new MemberDataExtended
                        {
                            UniqueName = member.UniqueName,
                            Caption = member.Caption,
                            HierarchyUniqueName = axis.Hierarchies[i].UniqueName,
                            LevelDepth = member.LevelDepth,
                            ChildCount = member.ChildCount,
                            ParentUniqueName = member.ParentUniqueNameMemberProperty,
                            MemberProperties = member.MemberProperties
                        });
                    }
                    position.Positions.Add(new PositionMemberData(key) { DrilledDown = member.DrilledDown });
                }
                axis.Positions.Add(position);
            }
        }

        private static List<List<T>> Select<T>(List<List<Cell>> matrix, Func<Cell, T> selector)
        {
            return matrix.Select(row => row.Select(selector).ToList()).ToList();
        }

        private static object GetProperty(Cell cell, string name)
        {
            var property = cell.CellProperties.Cast<CellProperty>().FirstOrDefault(p => p.Name == name);
            return property == null ? null : property.Value;
        }

        /// <summary>
        /// BACK_COLOR and FORE_COLOR hold red in the lowest byte; a cell without one gets "".
        /// </summary>
        private static string ToColor(object value)
        {
            return value == null ? string.Empty : ColorHelper.FromStrHex(Convert.ToInt32(value));
        }

        /// <summary>
        /// Only numbers count, so empty and error cells add nothing; null when there is no number.
        /// </summary>
        private static double? Sum(IEnumerable<object> values)
        {
            var numbers = values
                .Where(v => v != null && Type.GetTypeCode(v.GetType()) >= TypeCode.SByte && Type.GetTypeCode(v.GetType()) <= TypeCode.Decimal)
                .Select(Convert.ToDouble)
                .ToList();
            return numbers.Count == 0 ? (double?)null : numbers.Sum();
        }
    }
}
