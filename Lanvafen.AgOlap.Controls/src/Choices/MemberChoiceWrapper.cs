using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// A member choice as it is stored (storage content of the kind Choices): the hierarchy, and the
    /// chosen set with its choice tree.
    /// </summary>
    public class MemberChoiceWrapper
    {
        public MemberChoiceWrapper()
        {
            MembersFilter = new Members_FilterWrapper();
        }

        public string HierarchyUniqueName { get; set; }

        public Members_FilterWrapper MembersFilter { get; set; }
    }
}
