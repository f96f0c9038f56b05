using Lanvafen.Olap.Core.Data;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Providers
{
    public static class CellSetDescriptionProvider
    {
        /// <summary>
        /// A cell's value and formatted value. A cell that the server could not compute gives no
        /// value and the error marker as its formatted value.
        /// </summary>
        public static void ReadCellValues(Cell cell, out object value, out string formattedValue)
        {
            try
            {
                value = cell.Value;
                formattedValue = cell.FormattedValue;
            }
            catch (AdomdErrorResponseException)
            {
                value = null;
                formattedValue = CellValueData.ERROR;
            }
        }
    }
}
