namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The DIMENSION PROPERTIES of a member as CellSetData serialises them.
    /// </summary>
    public class AdomdCustomMemberPropsObjCSD : AdomdPropsObjBase
    {
        public AdomdCustomMemberPropsObjCSD(PropertyCollection properties)
            : base(properties)
        {
        }
    }
}
