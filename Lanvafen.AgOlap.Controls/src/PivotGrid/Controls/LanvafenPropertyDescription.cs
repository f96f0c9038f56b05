/*
 * Selectable, filterable entries for the property picker, each raising PropertyChanged on every
 * set. AllPropertiesDescription turns its own selection into the selection of every entry in a
 * given list, and LanvafenPropertyList is the list type passed around.
 */
using System.ComponentModel;
using garsaNex.Core.Extensions;
using System.Windows;
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    public class LanvafenPropertyDescription: INotifyPropertyChanged
    {
        bool _isSelected;
        bool _isVisible;
        string _label;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The hook runs before the notification, so for the "All" entry every child's
                // IsSelected change is raised before its own.
                OnIsSelectedChanged();
                OnPropertyChanged("IsSelected");
            }
        }

        protected virtual void OnIsSelectedChanged()
        {           
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class AllPropertiesDescription : LanvafenPropertyDescription
    {
        readonly LanvafenPropertyList _propertiesList;

        public AllPropertiesDescription(LanvafenPropertyList propertiesList)
        {
            _propertiesList = propertiesList;
            // Starts visible, and the filter never touches it, because it is not part of the list
            // being filtered.
            IsVisible = true;
        }

        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();

            // The children are set to the same value even if some already held it, and each of
            // them raises PropertyChanged.
            _propertiesList.ForEach(p => p.IsSelected = IsSelected);
        }
    }

    public class LanvafenPropertyList : List<LanvafenPropertyDescription>
    {
        public LanvafenPropertyList()
        {
            
        }

        /// <summary>
        /// The base constructor copies the items into a new list, while the item objects themselves
        /// are shared.
        /// </summary>
        public LanvafenPropertyList(IEnumerable<LanvafenPropertyDescription> collection) : base(collection)
        {
            
        }
    }
}
