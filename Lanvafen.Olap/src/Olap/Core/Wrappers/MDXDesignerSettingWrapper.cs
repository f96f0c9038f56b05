using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The query designer's options of a layout.
    /// </summary>
    public class MDXDesignerSettingWrapper
    {
        public MDXDesignerSettingWrapper()
        {
            WriteBackSetting = new WriteBackSettingWrapper();
        }

        public int SubsetCount { get; set; }

        public bool UseVisualTotals { get; set; }

        public bool GenerateCustomCalculated { get; set; }

        public bool HideEmptyColumns { get; set; }

        public bool HideEmptyRows { get; set; }

        public bool IncludeAllMembers { get; set; }

        public bool IncludeCustomCalculationsInDrillDown { get; set; }

        public bool LoadQueryState { get; set; }

        public WriteBackSettingWrapper WriteBackSetting { get; set; }

        /// <summary>
        /// The query builder that turns the layout into MDX.
        /// </summary>
        public QueryBuilderKind QueryBuilderKind { get; set; }
    }
}
