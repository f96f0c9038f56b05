namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A named value from a schema rowset that has no field of its own on the metadata object.
    /// </summary>
    public class PropertyInfo
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
