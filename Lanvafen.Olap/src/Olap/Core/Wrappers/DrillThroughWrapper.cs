using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// What a drill-through export writes: the cell, its tuple and the rows under it.
    /// </summary>
    public class DrillThroughWrapper
    {
        public DrillThroughWrapper()
        {
            TupleDescriptions = new List<TupleDescription>();
        }

        public string CellValue { get; set; }

        public List<TupleDescription> TupleDescriptions { get; set; }

        public DataTableWrapper DataTableWrapper { get; set; }
    }
}
