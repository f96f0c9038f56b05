using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The data filter of an area item: the three filter kinds, of which CurrentFilter is the one in
    /// use.
    /// </summary>
    public class Filter_FilterWrapper
    {
        public Filter_FilterWrapper()
        {
            TopFilter = new Top_FilterWrapper();
            ValueFilter = new Value_FilterWrapper();
            LabelFilter = new Label_FilterWrapper();
        }

        public bool IsUsed { get; set; }

        public FilterFamilyTypes CurrentFilter { get; set; }

        public Top_FilterWrapper TopFilter { get; set; }

        public Value_FilterWrapper ValueFilter { get; set; }

        public Label_FilterWrapper LabelFilter { get; set; }
    }
}
