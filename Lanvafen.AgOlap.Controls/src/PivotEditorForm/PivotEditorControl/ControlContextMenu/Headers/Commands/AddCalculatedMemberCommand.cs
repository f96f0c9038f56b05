/*
 * Adds a calculated member to the pivot editor's layout from a header's context menu. The caption
 * puts the member's name into a localized format string. Execute first requires the editor's
 * UpdateSkeletonManager, then opens a modal settings window. When the user confirms with OK, the
 * command builds a MemberData from the calculated member and hands it, with the clicked header's
 * data, to UpdateSkeletonManager.AddElements.
 */
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Views;
using Lanvafen.AgOlap.Utils;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.PivotEditor;
using garsaNex.UI;
using Lanvafen.AgOlap.Controls.Buttons;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    class AddCalculatedMemberCommand : MenuItemBaseCommand
    {
        readonly CalculatedMemberDesign _calculatedMember;
        readonly PivotEditorCntrl _pivotEditor;
        public AddCalculatedMemberCommand(PivotEditorCntrl pivotEditor, CalculatedMemberDesign calculatedMember)
        {
            _pivotEditor = pivotEditor;
            _calculatedMember = calculatedMember;
        }

        public override string Caption
        {
            get { return string.Format(ControlLocalization.ContextMenuHeaderAddCalculatedMember, _calculatedMember.Name); }
        }

        public override void Execute(object parameter)
        {
            // Checked before the window opens, so the dialog never appears without a manager to
            // receive the result.
            if (_pivotEditor.UpdateSkeletonManager == null)
                throw new System.NullReferenceException("_skeletonManager");
            // A parameter of another type makes this cast throw InvalidCastException.
            MemberEventData headerData = (MemberEventData)parameter;
            ShowSettingWindow(headerData);
        }

        private void ShowSettingWindow(MemberEventData headerData)
        {
            var sac = new SettingsAdditionControl();
            var sw = new FloatingWindow
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Buttons = CommonWindowButtons.OkCancelButtons,
                Width = 600,
                Height = 160,
                Title = ControlLocalization.ViewsSettingsAdditionControlSetting,
                Content = sac
            };
            // The callback runs when the window closes; headerData is captured so the member goes
            // to the header that was clicked.
            sw.ShowDialog((windowResult) =>
            {
                // A null result, as when the window is closed without a button, counts the same as
                // Cancel and adds nothing.
                if (windowResult.HasValue && (bool)windowResult)
                {
                    // The calculated member's Name serves as both UniqueName and Caption.
                    var md = new MemberData()
                    {
                        UniqueName = _calculatedMember.Name,
                        HierarchyUniqueName = _calculatedMember.HierarchyUniqueName,
                        Caption = _calculatedMember.Name
                    };
                    _pivotEditor.UpdateSkeletonManager.AddElements(headerData, md);
                }
            });
        }
    }
}
