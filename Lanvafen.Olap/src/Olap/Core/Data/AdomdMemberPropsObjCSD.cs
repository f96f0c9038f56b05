namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The intrinsic properties of a member as CellSetData serialises them.
    /// </summary>
    public class AdomdMemberPropsObjCSD : AdomdPropsObjBase
    {
        public AdomdMemberPropsObjCSD(PropertyCollection properties)
            : base(properties)
        {
        }
    }
}
