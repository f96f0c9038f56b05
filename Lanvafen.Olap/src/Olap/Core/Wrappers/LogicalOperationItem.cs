namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A condition that a logical group (LogicalOperation_FilterWrapper) can join: a label or value
    /// filter, or another group.
    /// </summary>
    public abstract class LogicalOperationItem : FilterWrapperBase
    {
    }
}
