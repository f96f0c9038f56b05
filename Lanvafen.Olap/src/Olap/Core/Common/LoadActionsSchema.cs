namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A request for the actions of a cell: the cube and the cell's tuple.
    /// </summary>
    public class LoadActionsSchema
    {
        public string Connection { get; set; }

        public string CubeName { get; set; }

        public string TupleString { get; set; }
    }
}
