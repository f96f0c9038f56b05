using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The members chosen for an area item: the set that stands for them, and the choice tree.
    /// </summary>
    public class Members_FilterWrapper
    {
        public Members_FilterWrapper()
        {
            SelectedInfo = new List<MemberChoiceSettings>();
        }

        public bool IsUsed { get; set; }

        public string FilterSet { get; set; }

        public List<MemberChoiceSettings> SelectedInfo { get; set; }
    }
}
