using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// A collection of interactivity triggers (in this namespace, apart from WPF's own TriggerCollection).
    /// </summary>
    public class TriggerCollection : InteractivityCollection<TriggerBase>
    {
    }
}
