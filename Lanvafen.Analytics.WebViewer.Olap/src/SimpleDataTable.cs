/*
 * Copies a System.Data DataTable into plain lists that Newtonsoft.Json writes under lower-case
 * property names: one ColumnDescription per column and, for each row, a list of cells each tagged
 * with its column name. Only names, captions and values are kept, and the data types passed to the
 * constructors are dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap
{
    public class SimpleDataTable
    {
        [JsonProperty("columns")]
        public List<ColumnDescription> Columns { get; set; }
        
        [JsonProperty("rows")]
        public List<RowDescription> Rows { get; set; }

        /// <summary>
        /// Each cell takes the column name at the same ordinal, because ItemArray follows the
        /// table's column order. A table with no columns or rows gives empty lists, not null ones.
        /// </summary>
        public static SimpleDataTable Parse(DataTable table)
        {
            var result = new SimpleDataTable {Columns = new List<ColumnDescription>(), Rows = new List<RowDescription>()};

            foreach (DataColumn c in table.Columns)
            {
                result.Columns.Add(new ColumnDescription(c.ColumnName, c.Caption, c.DataType));
            }

            foreach (DataRow r in table.Rows)
            {
                // Counts the cells of the current row so each one can be matched to the column at
                // the same position.
                int index = 0;
                var row = new RowDescription {Cells = new List<CellDescription>()};

                foreach (object item in r.ItemArray)
                {
                    row.Cells.Add(new CellDescription(result.Columns[index].ColumnName, item, null));
                    ++index;
                }

                result.Rows.Add(row);
            }

            return result;
        }
    }

    /// <summary>
    /// Value holds the raw boxed item from the row, including DBNull.Value for missing database
    /// values.
    /// </summary>
    public class CellDescription
    {
        public CellDescription() { }
        
        public CellDescription(string name, object value, Type type)
        {
            Name = name;
            Value = value;
        }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class RowDescription
    {
        [JsonProperty("cells")]
        public List<CellDescription> Cells { get; set; }
    }
    
    public class ColumnDescription
    {
        public ColumnDescription() { }

        public ColumnDescription(string columnName, string caption, Type dataType)
        {
            ColumnName = columnName;
            Caption = caption;
        }

        [JsonProperty("columnName")]
        public string ColumnName { get; set; }
        
        [JsonProperty("caption")]
        public string Caption { get; set; }
    }
}
