using System.Windows.Media;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.General
{
    public static class OlapInfoIconHelper
    {
        /// <summary>
        /// The icon of a cube object in the metadata trees: a dimension, a hierarchy, a level (the
        /// All level has its own) or a measure (a calculated one, with an expression, has its own).
        /// Null for any other object.
        /// </summary>
        public static ImageSource GetIcon(InfoBase info)
        {
            var level = info as LevelInfo;
            if (level != null)
            {
                return level.LevelType == LevelInfoTypeEnum.All ? UriResources.Images.Level_All_16 : UriResources.Images.Level_01_16;
            }
            var measure = info as MeasureInfo;
            if (measure != null)
            {
                return string.IsNullOrEmpty(measure.Expression) ? UriResources.Images.Measure16 : UriResources.Images.MeasureCalc16;
            }
            if (info is HierarchyInfo)
            {
                return UriResources.GetImage("/lanvafen.olap;component/Controls/Images/Hierarchy16.png");
            }
            if (info is DimensionInfo)
            {
                return UriResources.GetImage("/lanvafen.olap;component/Controls/Images/Dimension16.png");
            }
            return null;
        }
    }
}
