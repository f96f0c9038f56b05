namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// An area item over a calculation of the layout (a calculated member or a calculated named
    /// set), found by Name in the layout's list of them.
    /// </summary>
    public abstract class Calculated_AreaItemWrapper : AreaItemWrapper
    {
        public string Name { get; set; }
    }
}
