using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A data cell of the pivot table: its value (as invariant text), formatted value, Excel number
    /// format, its positions on the column and row axes (-1 for no axis), its cell properties and
    /// the appearance that the cell conditions gave it.
    /// </summary>
    [Serializable]
    public class DataCellMember
    {
        public DataCellMember()
        {
            CellProperties = new List<PropertyMember>();
        }

        public string Value { get; set; }

        public string DisplayValue { get; set; }

        public string NumberFormat { get; set; }

        public bool CanUpdate { get; set; }

        public int IndexInRowAxis { get; set; }

        public int IndexInColumnAxis { get; set; }

        public List<PropertyMember> CellProperties { get; set; }

        public CellDataAppearance CellAppearance { get; set; }

        /// <summary>
        /// The cell property of that name as a PropertyData, or null when the cell has none.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            var property = CellProperties.FirstOrDefault(p => p.Key == name);
            return property == null ? null : new PropertyData(property.Key, property.Value);
        }
    }
}
