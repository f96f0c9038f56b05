/*
 * Code-behind for a user control that only loads its XAML and exposes a settable list of header
 * definitions.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public partial class DefinitionsOptionControl : UserControl
    {
        public DefinitionsOptionControl()
        {
            InitializeComponent();
        }

        public List<HeaderDefinition> Definitions { get; set; }
    }
}
