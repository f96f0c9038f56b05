/*
 * A group filter node whose child conditions may be of any filter kind, nested groups included.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Joins its filters with Operation.
    /// </summary>
    public class LogicalOperation_FilterWrapper : LogicalOperationItem
    {
        public LogicalOperation_FilterWrapper()
        {
            Filters = new List<FilterWrapperBase>();
        }

        /// <summary>
        /// When unset, Operation is And, value 0.
        /// </summary>
        public OperationTypes Operation { get; set; }

        public List<FilterWrapperBase> Filters { get; set; }
    }
}
