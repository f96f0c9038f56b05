/*
 * Trigger collection for styles that turns on binding proxying when constructed.
 */
using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore
{
    public sealed class StyleTriggerCollection : TriggerCollection
    {
        internal StyleTriggerCollection()
        {
            ProxifyBindings = true;
        }
    }
}
