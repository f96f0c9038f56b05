/*
 * Handles "add new position" from a hierarchy header in the row header panel. Execute casts the
 * argument to HierarchyHeaderEventArgs and opens a modal floating window: a measure chooser for
 * the measures hierarchy, a member chooser otherwise. When the dialog is confirmed, the chosen
 * member set is passed to UpdateSkeletonManager.AddElements with no subcube and no reference
 * position, at index 0.
 */
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Utils;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class AddNewPositionsViaHeaderRowsPanelCommand : SelectPositionsCommandBase
    {
        /// <summary>
        /// Compared by exact string equality, so any other spelling or casing of the name leads to
        /// the member chooser.
        /// </summary>
        const string MeasuresHierarchyUniqueName = "[Measures]";

        public AddNewPositionsViaHeaderRowsPanelCommand(PivotEditorCntrl pivotEditor) : base(pivotEditor)
        { }

        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderAddNewPosition; }
        }

        public override void Execute(object parameter)
        {
            // A direct cast, so an argument of any other type throws InvalidCastException.
            var descriptionHeader = (HierarchyHeaderEventArgs)parameter;
            ShowMemberChoice(descriptionHeader);
        }

        private void ShowMemberChoice(HierarchyHeaderEventArgs descriptionHeader)
        {
            var window = descriptionHeader.Hierarchy.UniqueName != MeasuresHierarchyUniqueName ? CreateNewWindowWithMemberChoiceControl(descriptionHeader.Hierarchy) : CreateNewWindowWithMeasureChoiceControl(descriptionHeader.Hierarchy);
            window.ShowDialog(windowResult =>
            {
                // windowResult is a nullable bool, and both null and false leave the pivot
                // unchanged.
                if (windowResult.HasValue && windowResult.Value)
                {
                    var memberChoiceControl = window.Content as MemberChoiceControl;
                    if (memberChoiceControl != null)
                    {
                        // The two nulls and the 0 mean no subcube string, no reference position
                        // and insertion index 0.
                        UpdateSkeletonManager.AddElements(descriptionHeader.Hierarchy, descriptionHeader.AxisData, memberChoiceControl.SelectedSet, null, null, 0);
                    }
                }
            });
        }

        private garsaNex.UI.FloatingWindow CreateNewWindowWithMeasureChoiceControl(Lanvafen.Olap.Core.Data.HierarchyDescription hierarchy)
        {
            // Neither a hierarchy name nor a tuple restriction is passed, so the chooser is built
            // without the header's context.
            var measureChoice = CreateMeasureChoiceControl(null, null);
            measureChoice.Initialize();
            var window = CreateFloatingWindow(hierarchy.Caption, measureChoice);
            return window;
        }

        private garsaNex.UI.FloatingWindow CreateNewWindowWithMemberChoiceControl(Lanvafen.Olap.Core.Data.HierarchyDescription hierarchy)
        {
            // The hierarchy's unique name is assigned after creation and before Initialize is
            // called.
            var memberChoice = CreateMemberChoiceControl(null, null, true);
            memberChoice.HierarchyUniqueName = hierarchy.UniqueName;
            memberChoice.Initialize();
            var window = CreateFloatingWindow(hierarchy.Caption, memberChoice);
            return window;
        }
    }
}
