namespace garsaNex.Core.Expressions
{
    /// <summary>
    /// Only makes the namespace exist: garsaNex.XamlCore's Interactivity/SetterService.cs imports it but uses nothing from it.
    /// </summary>
    internal static class ExpressionsNamespace
    {
    }
}
