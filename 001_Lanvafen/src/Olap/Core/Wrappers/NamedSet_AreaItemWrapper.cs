namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A named set of the cube.
    /// </summary>
    public class NamedSet_AreaItemWrapper : AreaItemWrapper
    {
        public string Name { get; set; }

        public string Expression { get; set; }
    }
}
