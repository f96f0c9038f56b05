using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// Joins its operations with Operation (AND or OR); with none it filters nothing out.
    /// </summary>
    public class FilterOperationGroup : FilterOperationBase
    {
        public FilterOperationGroup()
        {
            Operations = new List<FilterOperationBase>();
        }

        public OperationTypes Operation { get; set; }

        public List<FilterOperationBase> Operations { get; private set; }
    }
}
