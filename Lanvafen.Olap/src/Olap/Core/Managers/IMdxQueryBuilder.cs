using Lanvafen.Olap.Core.Common;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// Builds the MDX query of a layout, with the drill actions and sorts of queryTransform applied.
    /// </summary>
    public interface IMdxQueryBuilder
    {
        string BuildQuery(QueryBuilderParameters queryBuilderParameters, QueryTransform queryTransform = null);

        string BuildUpdateScript(QueryBuilderParameters queryBuilderParameters);
    }
}
