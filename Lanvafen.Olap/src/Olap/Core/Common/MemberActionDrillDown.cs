using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Replaces a member's hierarchy on its axis by the member's children: in Full mode the member
    /// itself goes (HideSelf), in Base mode it stays above its children.
    /// </summary>
    public class MemberActionDrillDown : MemberAction
    {
        public MemberActionDrillDown(ActionMemberInfo actionMemberInfo, DrillDownMode drillDownMode)
            : base(actionMemberInfo)
        {
            DrillDownMode = drillDownMode;
        }

        public DrillDownMode DrillDownMode { get; private set; }

        public bool HideSelf
        {
            get { return DrillDownMode == DrillDownMode.Full; }
        }

        public override MemberAction Clone()
        {
            return new MemberActionDrillDown(ActionMemberInfo, DrillDownMode);
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && ((MemberActionDrillDown)obj).DrillDownMode == DrillDownMode;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
