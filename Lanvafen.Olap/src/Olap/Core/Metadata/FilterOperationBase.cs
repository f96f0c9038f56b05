namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A search condition on members (a FilterOperation, or a FilterOperationGroup of them) that
    /// Lanvafen.AgOlap.Controls' FilterBuilderConditionsControl builds and the query provider turns into MDX.
    /// </summary>
    public abstract class FilterOperationBase
    {
    }
}
