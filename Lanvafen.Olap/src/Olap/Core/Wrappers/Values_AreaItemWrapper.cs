namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Stands in an axis for the items of the data area (the "values").
    /// </summary>
    public class Values_AreaItemWrapper : AreaItemWrapper
    {
    }
}
