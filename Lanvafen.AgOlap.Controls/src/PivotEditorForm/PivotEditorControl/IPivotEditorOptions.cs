/*
 * Two switches for row and column level margins; changes are reported through PropertyChanged.
 */
using System.ComponentModel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public interface IPivotEditorOptions : INotifyPropertyChanged
    {
        bool IsRowLevelMarginEnabled { get; set; }
        bool IsColumnLevelMarginEnabled { get; set; }
    }
}
