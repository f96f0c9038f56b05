/*
 * Context menu command that shows the properties of the clicked header member in a dialog window.
 */
using System.Windows;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class ShowPropertiesCommand : MenuItemBaseCommand
    {
        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderShowProperties; }
        }

        public override void Execute(object parameter)
        {
            var data = (BLL.MemberEventData) parameter;
            // The window is 500 by 400, is titled with the member caption and has only an OK
            // button; its startup location is Manual and no position is set here.
            var window = new FloatingWindow
                          {
                              Buttons = CommonWindowButtons.OkButton,
                              Title = data.Data.Caption,
                              WindowStartupLocation = WindowStartupLocation.Manual,
                              Width = 500,
                              Height = 400
                          };
            var control = new MemberPropertiesControl();
            // The member data is converted to member info to initialise the properties control,
            // which then becomes the window content.
            control.Initialize(data.Data.ToMemberInfo());
            window.Content = control;
            window.ShowDialog();
        }
    }
}
