namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A search condition on members (one comparison, or a group of them) that a member filter
    /// builds and the query provider turns into MDX; 003 only passes it from one to the other.
    /// </summary>
    public abstract class FilterOperationBase
    {
    }
}
