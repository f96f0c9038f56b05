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
    /// Editor of a top filter: top or bottom, the count, what it counts (items, percent or sum) and the
    /// measure of the cube that ranks the members.
    /// </summary>
    public class TopFilterControl : UserControl
    {
        private readonly ComboBox _type = new ComboBox { MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) };
        private readonly NumericUpDown _count = new NumericUpDown { MinWidth = 60, Minimum = 1, Maximum = int.MaxValue, Margin = new Thickness(0, 0, 4, 0) };
        private readonly ComboBox _target = new ComboBox { MinWidth = 70, Margin = new Thickness(0, 0, 4, 0) };
        private readonly ComboBox _measure = new ComboBox { MinWidth = 120 };

        public TopFilterControl()
        {
            _type.ItemsSource = new[]
                {
                    new ComboBoxItemData<TopFilterTypes>(TopFilterTypes.Top) { Text = "Top" },
                    new ComboBoxItemData<TopFilterTypes>(TopFilterTypes.Bottom) { Text = "Bottom" }
                };
            // The kinds that the query builder ranks by.
            _target.ItemsSource = new[]
                {
                    new ComboBoxItemData<TopFilterTargetTypes>(TopFilterTargetTypes.Items) { Text = "items" },
                    new ComboBoxItemData<TopFilterTargetTypes>(TopFilterTargetTypes.Percent) { Text = "percent" },
                    new ComboBoxItemData<TopFilterTargetTypes>(TopFilterTargetTypes.Sum) { Text = "sum" }
                };

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_type);
            panel.Children.Add(_count);
            panel.Children.Add(_target);
            panel.Children.Add(new TextBlock { Text = "by", Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(_measure);
            Content = panel;
            Initialize(null);
        }

        /// <summary>
        /// A new filter from what the editor shows.
        /// </summary>
        public Top_FilterWrapper Filter
        {
            get
            {
                return new Top_FilterWrapper
                    {
                        FilterType = ((ComboBoxItemData<TopFilterTypes>)_type.SelectedItem).Data,
                        Count = (int)_count.Value,
                        FilterTarget = ((ComboBoxItemData<TopFilterTargetTypes>)_target.SelectedItem).Data,
                        MeasureUniqueName = ValueFilterControl.GetMeasure(_measure)
                    };
            }
        }

        /// <summary>
        /// Offers the cube's measures and shows the filter; without a filter an empty one (the top 10
        /// items by the first measure).
        /// </summary>
        public void Initialize(CubeDefInfo cubeInfo, Top_FilterWrapper filter = null)
        {
            filter = filter ?? new Top_FilterWrapper { Count = 10 };
            ValueFilterControl.SetMeasures(_measure, cubeInfo, filter.MeasureUniqueName);
            _type.SelectedItem = _type.Items.Cast<ComboBoxItemData<TopFilterTypes>>().FirstOrDefault(i => i.Data == filter.FilterType)
                                 ?? _type.Items[0];
            _target.SelectedItem = _target.Items.Cast<ComboBoxItemData<TopFilterTargetTypes>>().FirstOrDefault(i => i.Data == filter.FilterTarget)
                                   ?? _target.Items[0];
            _count.Value = filter.Count;
        }
    }
}
