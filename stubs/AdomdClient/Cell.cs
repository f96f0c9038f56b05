// Stand-in for ADOMD.NET's Cell: a cell of a cell set of the stand-in OLAP server.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Cell
    {
        internal Cell(object value, string formattedValue, CellPropertyCollection cellProperties)
        {
            Value = value;
            FormattedValue = formattedValue;
            CellProperties = cellProperties;
        }

        /// <summary>The sum of the facts under the cell, null when there are none.</summary>
        public object Value { get; private set; }

        /// <summary>The value in the measure's format string.</summary>
        public string FormattedValue { get; private set; }

        /// <summary>
        /// Those that the query's CELL PROPERTIES named, else VALUE, FORMATTED_VALUE and CELL_ORDINAL (named CellOrdinal).
        /// </summary>
        public CellPropertyCollection CellProperties { get; private set; }
    }
}
