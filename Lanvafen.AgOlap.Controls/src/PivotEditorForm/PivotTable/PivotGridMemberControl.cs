/*
 * A pivot header cell that shows either a dimension member or a member property, exposing its
 * text, axis and highlight through INotifyPropertyChanged for template bindings. On a cell range
 * change, a MemberCellRange supplies MemberData and a PropertyCellRange supplies PropertyData.
 * Each setter sets IsProperty and recomputes DisplayValue, and a non-null DisplayValueOverride
 * takes precedence over both. Highlighted switches between the Highlighted and Normal visual
 * states.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;

using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridMemberControl : PivotGridCellRangeControl, INotifyPropertyChanged
    {
        private string _displayValue;
        private bool _highlighted;
        private bool _isProperty;
        private MemberData _memberData;
        private string _propertyData;
        private Lanvafen.Olap.Mdx.AxisType _axisType;
        private string _displayValueOverride;

        public PivotGridMemberControl()
        {
            DefaultStyleKey = typeof(PivotGridMemberControl);
        }

        /// <summary>
        /// Range types other than member or property leave the previously shown data in place.
        /// </summary>
        protected override void OnCellRangeChanged(ICellRange oldCellRange)
        {
            base.OnCellRangeChanged(oldCellRange);

            var memberCellRange = CellRange as MemberCellRange;
            var propertyCellRange = CellRange as PropertyCellRange;

            if (memberCellRange != null)
            {
                MemberData = memberCellRange.MemberData;
            }
            else if (propertyCellRange != null)
            {
                PropertyData = propertyCellRange.DisplayValue;
            }
            
        }

        public Lanvafen.Olap.Mdx.AxisType AxisType
        {
            get
            {
                return _axisType;
            }
            set
            {
                if (_axisType == value)
                {
                    return;
                }

                _axisType = value;
                OnPropertyChanged("AxisType");
            }
        }

        public string DisplayValue
        {
            get
            {
                return _displayValue;
            }
            set
            {
                _displayValue = value;

                OnPropertyChanged("DisplayValue");
            }
        }

        /// <summary>
        /// A non-null override is shown as is; setting null restores the natural text, e.g. a
        /// member with caption "East" shows "East" again.
        /// </summary>
        public string DisplayValueOverride
        {
            get
            {
                return _displayValueOverride;
            }
            set
            {
                _displayValueOverride = value;

                DisplayValue = value ?? GetDisplayValue();
            }
        }

        public bool Highlighted
        {
            get
            {
                return _highlighted;
            }
            set
            {
                if (_highlighted == value)
                {
                    return;
                }

                _highlighted = value;

                UpdateVisualState();
                OnPropertyChanged("Highlighted");
            }
        }

        public bool IsProperty
        {
            get
            {
                return _isProperty;
            }
            private set
            {
                if (_isProperty == value)
                {
                    return;
                }

                _isProperty = value;
                OnPropertyChanged("IsProperty");
            }
        }

        /// <summary>
        /// Returns PropertyData for property cells, otherwise the member caption, or null when no
        /// member is set.
        /// </summary>
        private string GetDisplayValue()
        {
            if (IsProperty)
            {
                return PropertyData;
            }
            else
            {
                return MemberData.Return(md => md.Caption, null);
            }
        }
        /// <summary>
        /// Reads Caption directly, so a non-null value is required; DisplayValue is computed before
        /// IsProperty is cleared.
        /// </summary>
        public MemberData MemberData
        {
            get
            {
                return _memberData;
            }
            set
            {
                _memberData = value;
                DisplayValue = DisplayValueOverride ?? _memberData.Caption;
                IsProperty = false;
                OnPropertyChanged("MemberData");
            }
        }

        /// <summary>
        /// IsProperty is set before DisplayValue so listeners of either see the property mode.
        /// </summary>
        public string PropertyData
        {
            get
            {
                return _propertyData;
            }
            set
            {
                _propertyData = value;
                IsProperty = true;
                DisplayValue = DisplayValueOverride ?? _propertyData;
                OnPropertyChanged("PropertyData");
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            UpdateVisualState();
        }

        /// <summary>
        /// The handler is copied to a local so an unsubscription between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void UpdateVisualState()
        {
            if (Highlighted)
            {
                VisualStateManager.GoToState(this, "Highlighted", true);
                return;
            }

            VisualStateManager.GoToState(this, "Normal", true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
