/*
 * Holds setters (SetterBase items) in an InteractivityCollection, adding no members.
 */
namespace garsaNex.XamlCore.Interactivity
{
    public class SetterCollection : InteractivityCollection<SetterBase>
    {
    }
}
