using Lanvafen.AgOlap.Controls.Choices;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The choice dialog over a MeasureChoiceCtrl, titled with its CubeName.
    /// </summary>
    public class MeasureChoiceDialog : ChoiceDialogBase<MeasureChoiceCtrl>
    {
        protected override string Title
        {
            get { return ChoiceControl.CubeName; }
        }

        protected override void InitializeControl()
        {
            ChoiceControl.Initialize();
        }
    }
}
