namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Shows a member's children under it.
    /// </summary>
    public class MemberActionExpand : MemberAction
    {
        public MemberActionExpand(ActionMemberInfo actionMemberInfo)
            : base(actionMemberInfo)
        {
        }

        public override MemberAction Clone()
        {
            return new MemberActionExpand(ActionMemberInfo);
        }
    }
}
