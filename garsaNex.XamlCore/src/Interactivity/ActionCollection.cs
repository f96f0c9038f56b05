/*
 * The trigger actions' collection; all its behavior comes from InteractivityCollection.
 */
namespace garsaNex.XamlCore.Interactivity
{
    public class ActionCollection : InteractivityCollection<TriggerActionBase>
    {
    }
}
