/*
 * Builds the header context menu entry for level custom properties; its submenu starts with an All
 * toggle followed by one toggle per property, and all of them share one controller.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class ShowCustomPropsCommand : MenuItemBaseCommand
    {
        private readonly List<IMenuItemCommand> _subItems = new List<IMenuItemCommand>();

        public ShowCustomPropsCommand(
            IEnumerable<LevelPropertyInfo> customProperties,
            CustomPropertiesController customPropertiesController)
        {
            // The input is materialised once, so the All command and the per-property loop use the
            // same list, and the All command keeps that list for its checked state.
            var customPropertiesList = customProperties.ToList();
            _subItems.Add(new ShowAllCustomPropsCommand(customPropertiesList, customPropertiesController));
            foreach (var customProperty in customPropertiesList)
            {
                _subItems.Add(new ShowItemCustomPropsCommand(customProperty, customPropertiesController));
            }
        }

        public override IEnumerable<IMenuItemCommand> SubItems
        {
            get { return _subItems; }
        }

        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderShowCustomProps; }
        }
    }
}
