namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// The kinds of objects that the storage keeps; each kind has its own file extension.
    /// </summary>
    public enum StorageContentTypes
    {
        Olap,
        PivotTable,
        Kpi,
        Choices,
        Calculations,
        SparkLines,
        ValueCopy
    }
}
