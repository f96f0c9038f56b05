namespace Lanvafen.AgOlap.Controls.ValueCopy.Wrappers
{
    /// <summary>
    /// The stored settings of a value copy. Stored content is told apart by the name of this type.
    /// </summary>
    public class ValueCopySettingsWrapper
    {
    }
}
