using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Combo;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.MdxDesigner.Filters
{
    /// <summary>
    /// Editor of a value filter: the measure of the cube, the comparison and its number, and a second
    /// number for the between kinds.
    /// </summary>
    public class ValueFilterControl : UserControl
    {
        /// <summary>
        /// In the order of ValueFilterTypes.
        /// </summary>
        private static readonly string[] ConditionCaptions =
            {
                "equals", "does not equal", "is less than", "is less than or equal to", "is greater than",
                "is greater than or equal to", "is between", "is between (not including)", "is not between",
                "is not between (not including)"
            };

        private readonly ComboBox _measure = new ComboBox { MinWidth = 120, Margin = new Thickness(0, 0, 4, 0) };
        private readonly ComboBox _condition = new ComboBox { MinWidth = 120, Margin = new Thickness(0, 0, 4, 0) };
        private readonly NumericUpDown _num1 = new NumericUpDown { MinWidth = 80, Minimum = double.MinValue, Maximum = double.MaxValue };
        private readonly TextBlock _and = new TextBlock { Text = "and", Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly NumericUpDown _num2 = new NumericUpDown { MinWidth = 80, Minimum = double.MinValue, Maximum = double.MaxValue };

        public ValueFilterControl()
        {
            _condition.ItemsSource = ConditionCaptions.Select((caption, i) => new ComboBoxItemData<ValueFilterTypes>((ValueFilterTypes)i) { Text = caption }).ToList();
            _condition.SelectionChanged += (sender, e) => UpdateSecondNumber();

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_measure);
            panel.Children.Add(_condition);
            panel.Children.Add(_num1);
            panel.Children.Add(_and);
            panel.Children.Add(_num2);
            Content = panel;
            Initialize(null);
        }

        /// <summary>
        /// A new filter from what the editor shows.
        /// </summary>
        public Value_FilterWrapper Filter
        {
            get
            {
                return new Value_FilterWrapper
                    {
                        FilterType = ((ComboBoxItemData<ValueFilterTypes>)_condition.SelectedItem).Data,
                        Num1 = _num1.Value,
                        Num2 = _num2.Value,
                        MeasureUniqueName = GetMeasure(_measure)
                    };
            }
        }

        /// <summary>
        /// Offers the cube's measures and shows the filter; without a filter an empty one (the first
        /// measure, equals 0).
        /// </summary>
        public void Initialize(CubeDefInfo cubeInfo, Value_FilterWrapper filter = null)
        {
            filter = filter ?? new Value_FilterWrapper();
            SetMeasures(_measure, cubeInfo, filter.MeasureUniqueName);
            _condition.SelectedItem = _condition.Items.Cast<ComboBoxItemData<ValueFilterTypes>>().FirstOrDefault(i => i.Data == filter.FilterType)
                                      ?? _condition.Items[0];
            _num1.Value = filter.Num1;
            _num2.Value = filter.Num2;
        }

        /// <summary>
        /// Fills the combo box with the cube's measures, by caption, and selects the measure named
        /// (added when the cube lacks it, e.g. a calculated one) or else the first.
        /// </summary>
        internal static void SetMeasures(ComboBox combo, CubeDefInfo cubeInfo, string selected)
        {
            var items = (cubeInfo == null ? Enumerable.Empty<MeasureInfo>() : cubeInfo.Measures)
                .Select(m => new ComboBoxItemData<string>(m.UniqueName) { Text = string.IsNullOrEmpty(m.Caption) ? m.UniqueName : m.Caption })
                .ToList();
            var item = items.FirstOrDefault(i => i.Data == selected);
            if (item == null && !string.IsNullOrEmpty(selected))
            {
                item = new ComboBoxItemData<string>(selected) { Text = selected };
                items.Add(item);
            }
            combo.ItemsSource = items;
            combo.SelectedItem = item ?? items.FirstOrDefault();
        }

        /// <summary>
        /// The unique name of the measure selected; null when there is none.
        /// </summary>
        internal static string GetMeasure(ComboBox combo)
        {
            var item = combo.SelectedItem as ComboBoxItemData<string>;
            return item == null ? null : item.Data;
        }

        private void UpdateSecondNumber()
        {
            var item = _condition.SelectedItem as ComboBoxItemData<ValueFilterTypes>;
            var visibility = item != null && item.Data >= ValueFilterTypes.Between ? Visibility.Visible : Visibility.Collapsed;
            _and.Visibility = visibility;
            _num2.Visibility = visibility;
        }
    }
}
