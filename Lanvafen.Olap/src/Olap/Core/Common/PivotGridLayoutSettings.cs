namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The pivot grid's layout settings, kept among a query designer's settings (QueryDesignerSettings
    /// names it as a type that its stored values may have); no file yet reads or writes any of them.
    /// </summary>
    public class PivotGridLayoutSettings
    {
    }
}
