namespace Lanvafen.AgOlap.Controls.Slicer
{
    /// <summary>
    /// Where a slicer takes its members from: the connection, the cube, and the hierarchy and level
    /// whose members it shows.
    /// </summary>
    public struct SlicerOlapConfiguration
    {
        public string ConnectionString { get; set; }

        public string CubeName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string LevelUniqueName { get; set; }
    }
}
