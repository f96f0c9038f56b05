using Lanvafen.Olap.Common.Utilities.ColorBrush;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The flat form of one area item or calculation in the JSON form of a layout: AreaItemType says
    /// which of the fields apply.
    /// </summary>
    public class MdxItemWrapper
    {
        public AreaItemWrapperType AreaItemType { get; set; }

        public HierarchyInfoOrigin HierarchyOrigin { get; set; }

        public string Caption { get; set; }

        public string Name { get; set; }

        public string UniqueName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string ParentCubeId { get; set; }

        public string DisplayFolder { get; set; }

        public Composite_FilterWrapper Filter { get; set; }

        public string Expression { get; set; }

        public string FormatString { get; set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }
    }
}
