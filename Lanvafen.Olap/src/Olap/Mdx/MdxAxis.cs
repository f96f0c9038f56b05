namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// One axis of a SELECT: [NON EMPTY] Expression [DIMENSION PROPERTIES ...] ON Name. Name is the
    /// axis as written: "0", "1", "COLUMNS", "ROWS", "AXIS(2)"...
    /// </summary>
    public class MdxAxis : MdxObject
    {
        public MdxAxis(string name, MdxExpression expression)
        {
            Name = name;
            Expression = expression;
            DimensionProperties = new MdxObjectList<MdxExpression>();
        }

        public string Name { get; set; }

        public MdxExpression Expression { get; set; }

        public bool NonEmpty { get; set; }

        public MdxObjectList<MdxExpression> DimensionProperties { get; private set; }
    }
}
