/*
 * Copies a DataTable into a DataTableWrapper. The copy holds each column's name and caption, each
 * row's cells keyed by column name, and a flat string list of every value.
 */
using System;
using System.Data;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Helpers
{
    public static class DataTableHelper
    {
        /// <summary>
        /// The table as XML serialisation takes it (a database null becomes null).
        /// </summary>
        public static DataTableWrapper Create(DataTable table)
        {
            var wrapper = new DataTableWrapper();
            foreach (DataColumn column in table.Columns)
                wrapper.Columns.Add(new DataTableColumnDefinition { Name = column.ColumnName, Caption = column.Caption });
            foreach (DataRow dataRow in table.Rows)
            {
                var row = new DataTableRowDefinition();
                foreach (DataColumn column in table.Columns)
                {
                    // A database null becomes a plain null, so the cell and the string list both
                    // hold null rather than DBNull.
                    var value = dataRow[column] == DBNull.Value ? null : dataRow[column];
                    row.Cells.Add(new DataTableCellDefinition { ColumnName = column.ColumnName, Value = value });
                    // Items grows row by row, one entry per column. With 3 columns, row 1, column
                    // 2 is the sixth entry this call adds.
                    wrapper.Items.Add(value == null ? null : value.ToString());
                }
                wrapper.Rows.Add(row);
            }
            return wrapper;
        }
    }
}
