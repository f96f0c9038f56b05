/*
 * Builds the "add new position" entry of a header's context menu as a parent item. Its sub-items
 * are three position-selection commands, followed by one calculated-member command for each design
 * on the clicked header's hierarchy. It overrides only SubItems and Caption, and the sub-item list
 * is fixed when the command is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.Olap.Core.PivotEditor;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class AddNewPositionsCommand : MenuItemBaseCommand
    {
        private readonly List<IMenuItemCommand> _subItems;

        public AddNewPositionsCommand(PivotEditorCntrl pivotEditor,MemberEventData headerData)
        {
            // The Where is deferred and is enumerated once, by AddRange below, so the menu
            // reflects the designs present at construction time.
            var calculatedItems = pivotEditor.CalculatedMemberDesigns.Where(p => p.HierarchyUniqueName == headerData.Data.HierarchyUniqueName);
            // These three entries set the menu order: generate structure with the hierarchy
            // subcube, generate structure without it, then copy structure with it.
            _subItems = new List<IMenuItemCommand>(){
                  new SelectPositionsCommand(pivotEditor,InsertPositionsMode.GenerateStructure,true),
                  new SelectPositionsCommand(pivotEditor,InsertPositionsMode.GenerateStructure, false),
                  new SelectPositionsCommand(pivotEditor,InsertPositionsMode.CopyStructure, true)
            };
            _subItems.AddRange(calculatedItems.Select(calculatedMemberDesign => new AddCalculatedMemberCommand(pivotEditor,calculatedMemberDesign)));
        }
        public override IEnumerable<IMenuItemCommand> SubItems { get { return _subItems; } }
        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderAddNewPosition; }
        }
    }
}
