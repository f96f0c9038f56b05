namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The properties of a cell as CellSetData serialises them.
    /// </summary>
    public class AdomdCellPropsObjCSD : AdomdPropsObjBase
    {
        public AdomdCellPropsObjCSD(PropertyCollection properties)
            : base(properties)
        {
        }
    }
}
