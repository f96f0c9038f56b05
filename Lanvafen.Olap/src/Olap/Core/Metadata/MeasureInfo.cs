/*
 * A cube measure, found by CubeDefInfo.GetMeasure through its unique name, with its group and
 * folder.
 */
namespace Lanvafen.Olap.Core.Metadata
{
    public class MeasureInfo : InfoBase
    {
        public string MeasureGroup { get; set; }

        public string DisplayFolder { get; set; }

        public string Expression { get; set; }

        public string Description { get; set; }
    }
}
