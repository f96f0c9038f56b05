namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Hides what stands under a member.
    /// </summary>
    public class MemberActionCollapse : MemberAction
    {
        public MemberActionCollapse(ActionMemberInfo actionMemberInfo)
            : base(actionMemberInfo)
        {
        }

        public override MemberAction Clone()
        {
            return new MemberActionCollapse(ActionMemberInfo);
        }
    }
}
