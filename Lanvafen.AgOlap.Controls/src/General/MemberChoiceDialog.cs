using Lanvafen.AgOlap.Controls.Choices;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The choice dialog over a MemberChoiceControl, titled with its HierarchyUniqueName.
    /// </summary>
    public class MemberChoiceDialog : ChoiceDialogBase<MemberChoiceControl>
    {
        protected override string Title
        {
            get { return ChoiceControl.HierarchyUniqueName; }
        }

        protected override void InitializeControl()
        {
            ChoiceControl.Initialize();
        }
    }
}
