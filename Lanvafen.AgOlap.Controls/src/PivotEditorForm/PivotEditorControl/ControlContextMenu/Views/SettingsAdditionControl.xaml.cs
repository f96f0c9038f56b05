/*
 * Code-behind for a user control whose radio buttons choose how new positions are inserted. One
 * property shows or collapses the children-based-on-sets option, and the other reads the checked
 * buttons into an InsertPositionsMode.
 */
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Views
{
    public partial class SettingsAdditionControl : UserControl
    {
        private bool _isShowModeChildrenBasedOnSets;
        public SettingsAdditionControl()
        {
            InitializeComponent();
        }

        public bool IsShowModeChildrenBasedOnSets
        {
            get { return _isShowModeChildrenBasedOnSets; }
            // Visibility changes only when this setter runs. Collapsing the button does not clear
            // its IsChecked, so a hidden but checked button can still produce GenerateStructure.
            set
            {
                _isShowModeChildrenBasedOnSets = value;
                RadioButtonChildrenBasedOnSets.Visibility = _isShowModeChildrenBasedOnSets
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            }
        }
        public InsertPositionsMode InsertModePositions
        {
            // The buttons are tested in a fixed order, so OnlyCurrentParent wins over
            // ChildrenBasedOnSets, and a null IsChecked counts as unchecked. Example: neither
            // button checked falls through to InAllHigher.
            get
            {
                if (RadioButtonOnlyCurrentParent.IsChecked.HasValue)
                {
                    if (RadioButtonOnlyCurrentParent.IsChecked.Value)
                        return InsertPositionsMode.CopyStructure;
                }
                if (RadioButtonChildrenBasedOnSets.IsChecked.HasValue)
                {
                    if (RadioButtonChildrenBasedOnSets.IsChecked.Value)
                        return InsertPositionsMode.GenerateStructure;
                }
                return InsertPositionsMode.InAllHigher;
            }
        }
    }
}
