namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// One member of the tuple whose values a sort uses; IsCustom marks the measure that the user
    /// picked, IsReadOnly a member that cannot be changed.
    /// </summary>
    public class TupleItem
    {
        public TupleItem()
        {
        }

        public TupleItem(ShortMemberInfo member)
        {
            HierarchyUniqueName = member.HierarchyUniqueName;
            MemberUniqueName = member.UniqueName;
            MemberCaption = member.Caption;
        }

        public string HierarchyUniqueName { get; set; }

        public string MemberUniqueName { get; set; }

        public string MemberCaption { get; set; }

        public bool IsCustom { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
