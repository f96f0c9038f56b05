namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// An active filter as the export writes it above the grid.
    /// </summary>
    public class ExportFilter
    {
        public string Hierarchy { get; set; }

        public string Description { get; set; }
    }
}
