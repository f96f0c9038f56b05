/*
 * Provides a property picker that lists an extra "All" entry followed by the supplied properties,
 * with a search box that hides properties whose label lacks the typed text. Setting PropertySource
 * rebuilds the displayed collection and reapplies the filter. Selecting the "All" entry gives
 * every supplied property the same selection state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using garsaNex.UI.Controls;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.Core.Extensions;
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    public class AllPropertiesDescription : LanvafenPropertyDescription
    {
        private readonly LanvafenPropertyList _propertiesList;

        public AllPropertiesDescription(LanvafenPropertyList propertiesList)
        {
            _propertiesList = propertiesList;
            // The entry stays visible whatever the search text is, because UpdateFilter changes
            // only the items of PropertySource.
            IsVisible = true;    
        }

        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();
            // Copies this entry's new selection state to every property, including those hidden by
            // the filter, so checking All selects them all and unchecking clears them all.
            _propertiesList.ForEach(p => { p.IsSelected = IsSelected; });
        }
    }

    /// <summary>
    /// Named list type that serves as the type of the PropertySource dependency property.
    /// </summary>
    public class LanvafenPropertyList: List<LanvafenPropertyDescription>
    {
        public LanvafenPropertyList()
        { }

        public LanvafenPropertyList(IEnumerable<LanvafenPropertyDescription> collection): base(collection)
        { }
    }

    public partial class CustomPropertySelector : UserControl
    {
        public static readonly DependencyProperty PropertySourceProperty =
            DependencyProperty.Register("PropertySource", typeof(LanvafenPropertyList), typeof(CustomPropertySelector),
                new PropertyMetadata(null, DP.Callback<CustomPropertySelector>(s => s.OnSourceChanged)));

        private void OnSourceChanged()
        {
            // Rebuilt from scratch for each new source; a null source leaves the displayed list
            // empty.
            ActualPropertySource.Clear();
            if (PropertySource == null)
            {
                return;
            }
            ActualPropertySource.Add(new AllPropertiesDescription(PropertySource){
                Label = Localization.CustomPropertySelector_All
            });
            // The All entry goes first, followed by the same description objects, so visibility
            // set by UpdateFilter shows in the displayed list.
            ActualPropertySource.AddRange(PropertySource);
            UpdateFilter();
        }

        public CustomPropertySelector()
        {
            ActualPropertySource = new ObservableCollection<LanvafenPropertyDescription>();
            InitializeComponent();
            filter.ActualSearchTextChanged += FilterOnActualSearchTextChanged;            
        }

        void FilterOnActualSearchTextChanged(object sender, System.EventArgs eventArgs)
        {
            UpdateFilter();
        }

        void UpdateFilter()
        {
            if (PropertySource == null)
            {
                return;
            }

            // Case-insensitive substring match on trimmed text; e.g. the filter " Sum " matches
            // the label "Running Sum", and an empty filter shows every property.
            var actualFilter = (filter.ActualSearchText ?? string.Empty).Trim().ToLower();

            foreach(LanvafenPropertyDescription p in PropertySource)
            {
                p.IsVisible = string.IsNullOrEmpty(actualFilter) || p.Label.Trim().ToLower().Contains(actualFilter);
            }
        }

        public LanvafenPropertyList PropertySource
        {
            get
            {
                return (LanvafenPropertyList)GetValue(PropertySourceProperty);
            } 
            set
            { 
                SetValue(PropertySourceProperty, value);
            }
        }

         /// <summary>
        /// Gets the actual property source.
        /// </summary>
        /// <value>The actual property source.</value>
        public ObservableCollection<LanvafenPropertyDescription> ActualPropertySource { get; private set; }        
    }
}
