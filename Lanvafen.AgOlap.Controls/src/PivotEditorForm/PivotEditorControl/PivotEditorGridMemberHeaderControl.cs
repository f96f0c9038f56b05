/*
 * A header cell that shows a hierarchy's caption in the pivot editor and raises change notices for
 * binding. When its cell range changes, it reads the hierarchy and the axis data from a
 * HierarchyHeaderDescriptionCellRange. MemberCaption then prefers the override and otherwise falls
 * back to the hierarchy's caption.
 */
using System.ComponentModel;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridMemberHeaderControl : PivotGridCellRangeControl, INotifyPropertyChanged
    {
        private HierarchyDescription _hierarchy;

        private string _memberCaptionOverride;

        public PivotEditorGridMemberHeaderControl()
        {
            DefaultStyleKey = typeof(PivotEditorGridMemberHeaderControl);
        }

        /// <summary>
        /// Setting the override raises a change for MemberCaption, the value a binding reads, and
        /// not for MemberCaptionOverride itself.
        /// </summary>
        public virtual string MemberCaptionOverride
        {
            get { return _memberCaptionOverride; }
            set
            {
                _memberCaptionOverride = value;
                OnPropertyChanged("MemberCaption");
            }
        }

        public AxisData AxisData { get; private set; }

        public HierarchyDescription Hierarchy
        {
            get { return _hierarchy; }
            private set
            {
                _hierarchy = value;
                OnPropertyChanged("Hierarchy");
                OnPropertyChanged("MemberCaption");
            }
        }
        public string MemberCaption
        {
            // Null when there is neither an override nor a hierarchy.
            get { return MemberCaptionOverride ?? Hierarchy.Return(h => h.Caption, null); }
        }

        protected override void OnCellRangeChanged(ICellRange oldCellRange)
        {
            base.OnCellRangeChanged(oldCellRange);
            var cellRange = CellRange as HierarchyHeaderDescriptionCellRange;
            // Any other range type leaves Hierarchy and AxisData null through the null fallbacks.
            // AxisData raises no change notice of its own.
            Hierarchy = cellRange.Return(c => c.HierarchyDescription, null);
            AxisData = cellRange.Return(c => c.AxisData, null);
        }

        #region INotifyPropertyChanged Members

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
