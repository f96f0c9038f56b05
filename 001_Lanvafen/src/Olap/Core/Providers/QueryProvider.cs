namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// The cube, subcube, hierarchy and level whose members a member slider queries.
    /// </summary>
    public class QueryProvider
    {
        public string Cube { get; set; }

        public string SubCube { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string LevelUniqueName { get; set; }
    }
}
