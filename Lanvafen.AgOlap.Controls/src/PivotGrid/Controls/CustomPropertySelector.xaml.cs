/*
 * Code-behind for a property picker tied to one hierarchy. When PropertySource changes,
 * ActualPropertySource is rebuilt as a leading "All" entry followed by the source's properties.
 * The search box's text sets IsVisible on each source property, while the "All" entry stays
 * visible. Setting Hierarchy rewrites the header text block.
 */
using System.Windows;
using System.Windows.Controls;
using garsaNex.XamlCore.PropertyCore;
using System.Collections.ObjectModel;
using garsaNex.Core.Extensions;
using garsaNex.UI.Config.Native;
using System;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    public partial class CustomPropertySelector : UserControl
    {
        public static readonly DependencyProperty PropertySourceProperty = DependencyProperty.Register("PropertySource", typeof(LanvafenPropertyList), typeof(CustomPropertySelector), new PropertyMetadata(null, DP.Callback<CustomPropertySelector>(s => s.OnSourceChanged, false)));

        public static readonly DependencyProperty HierarchyProperty = DependencyProperty.Register("Hierarchy", typeof(string), typeof(CustomPropertySelector), new PropertyMetadata(null, HierarchyPropertyChanged));
        static void HierarchyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as CustomPropertySelector).UpdateHierarchyTextBlock();
        }

        private void UpdateHierarchyTextBlock()
        {
            // The text is the localized hierarchy label, three spaces, and then the hierarchy
            // name.
            hierarchy.Text = string.Format("{0}   {1}", Localization.Olap_Hierarchy, this.Hierarchy);
        }

        public string Hierarchy
        {
            get { return (string)GetValue(HierarchyProperty); }
            set { SetValue(HierarchyProperty, value); }
        }

        void OnSourceChanged()
        {
            // The list is cleared before the null check, so setting the source to null empties the
            // list.
            ActualPropertySource.Clear();
            if (PropertySource == null) return;

            // The "All" entry is given the same list instance, so selecting it selects every
            // property, including ones hidden by the filter.
            ActualPropertySource.Add(new AllPropertiesDescription(PropertySource) { Label = Localization.All});
            ActualPropertySource.AddRange(PropertySource);

            UpdateFilter();
        }

        public CustomPropertySelector()
        {
            // The collection is created before InitializeComponent, so it already exists when the
            // XAML content loads.
            ActualPropertySource = new ObservableCollection<LanvafenPropertyDescription>();
            InitializeComponent();
            filter.ActualSearchTextChanged += FilterOnActualSearchTextChanged;
        }

        void FilterOnActualSearchTextChanged(object sender, EventArgs eventArgs)
        {
            UpdateFilter();
        }

        private void UpdateFilter()
        {
            if (PropertySource == null) return;

            // The match ignores case and surrounding spaces: a search of " Key " becomes "key" and
            // matches a label such as "Member Key".
            var filterText = (filter.ActualSearchText ?? string.Empty).Trim().ToLower();

            foreach(var property in PropertySource)
                property.IsVisible = string.IsNullOrEmpty(filterText) || property.Label.Trim().ToLower().Contains(filterText);
        }

        public LanvafenPropertyList PropertySource
        {
            get { return (LanvafenPropertyList)GetValue(PropertySourceProperty); }
            set { SetValue(PropertySourceProperty, value); }
        }

        public ObservableCollection<LanvafenPropertyDescription> ActualPropertySource { get; private set; }
    }
}
