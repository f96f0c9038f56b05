namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// One member of the tuple of a drilled-through cell, by captions.
    /// </summary>
    public class TupleDescription
    {
        public string Hierarchy { get; set; }

        public string Caption { get; set; }
    }
}
