namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// [WITH ...] SELECT axes FROM source [WHERE ...] [CELL PROPERTIES ...]. The FROM source is
    /// CubeSpecification (a cube reference or a nested select) and, when that is not set, Cube.
    /// The parser sets CubeSpecification to what FROM holds, and Cube as well when that is a cube
    /// name, so Cube keeps the cube when a sub-select later takes the place of the source.
    /// </summary>
    public class MdxSelectStatement : MdxObject
    {
        public MdxSelectStatement()
        {
            With = new MdxObjectList<MdxWithClauseItem>();
            Axes = new MdxObjectList<MdxAxis>();
            CellProperties = new MdxObjectList<MdxExpression>();
        }

        public MdxObjectList<MdxWithClauseItem> With { get; private set; }

        public MdxObjectList<MdxAxis> Axes { get; private set; }

        public MdxObjectList<MdxExpression> CellProperties { get; private set; }

        public MdxObjectReferenceExpression Cube { get; set; }

        public MdxObject CubeSpecification { get; set; }

        /// <summary>
        /// The nested select that FROM reads from, or null when it reads from a cube.
        /// </summary>
        public MdxSelectStatement SubSelect
        {
            get { return CubeSpecification as MdxSelectStatement; }
        }

        public MdxWhereClause Where { get; set; }
    }
}
