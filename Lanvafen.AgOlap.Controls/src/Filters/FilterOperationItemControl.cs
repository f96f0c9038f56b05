using System.Windows.Controls;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Filters
{
    /// <summary>
    /// The content of a combo box entry for a logical operation: its name, AND or OR.
    /// </summary>
    public class FilterOperationItemControl : UserControl
    {
        public FilterOperationItemControl(OperationTypes operation)
        {
            Operation = operation;
            Content = new TextBlock { Text = operation.ToString().ToUpperInvariant() };
        }

        public OperationTypes Operation { get; private set; }
    }
}
