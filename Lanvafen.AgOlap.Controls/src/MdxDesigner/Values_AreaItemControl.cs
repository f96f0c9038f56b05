using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// Stands in the rows or columns for the items of the data area, so that they can be placed
    /// among the axis's other items.
    /// </summary>
    public class Values_AreaItemControl : InfoItemControl
    {
        public Values_AreaItemControl()
            : base(new Values_AreaItemWrapper { Caption = Localization.MdxDesigner_ValuesNode_Caption }, UriResources.Images.MeasuresFolder16)
        {
        }
    }
}
