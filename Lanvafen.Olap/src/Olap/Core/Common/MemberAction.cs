namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A drill action on a member of a grid's axis. Actions of the same kind on equal members are
    /// equal.
    /// </summary>
    public abstract class MemberAction
    {
        protected MemberAction(ActionMemberInfo actionMemberInfo)
        {
            ActionMemberInfo = actionMemberInfo;
        }

        public ActionMemberInfo ActionMemberInfo { get; private set; }

        public abstract MemberAction Clone();

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && ((MemberAction)obj).ActionMemberInfo.Equals(ActionMemberInfo);
        }

        public override int GetHashCode()
        {
            return ActionMemberInfo.GetHashCode();
        }
    }
}
