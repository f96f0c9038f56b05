using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Compares a member's caption, or its property LevelPropertyName, with Text1 (and Text2 for the
    /// between kinds).
    /// </summary>
    public class Label_FilterWrapper : LogicalOperationItem
    {
        public LabelFilterTypes FilterType { get; set; }

        public string Text1 { get; set; }

        public string Text2 { get; set; }

        public string LevelPropertyName { get; set; }
    }
}
