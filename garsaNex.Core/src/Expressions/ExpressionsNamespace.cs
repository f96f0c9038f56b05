namespace garsaNex.Core.Expressions
{
    /// <summary>
    /// Only makes the namespace exist: 013's Interactivity/SetterService.cs imports it but uses nothing from it.
    /// </summary>
    internal static class ExpressionsNamespace
    {
    }
}
