using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.MdxDesigner.Filters;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Filters
{
    /// <summary>
    /// Editor of a search condition on the members of a level: conditions on their property values,
    /// joined by AND or OR. Initialize gives the properties and starts with one condition.
    /// </summary>
    public class FilterBuilderConditionsControl : UserControl
    {
        private readonly ComboBox _operation = new ComboBox { MinWidth = 60, Margin = new Thickness(4, 0, 4, 0) };
        private readonly StackPanel _conditions = new StackPanel { Margin = new Thickness(0, 6, 0, 0) };
        private List<LevelPropertyInfo> _properties;

        public FilterBuilderConditionsControl()
        {
            _operation.Items.Add(new ComboBoxItem { Content = new FilterOperationItemControl(OperationTypes.AND) });
            _operation.Items.Add(new ComboBoxItem { Content = new FilterOperationItemControl(OperationTypes.OR) });
            _operation.SelectedIndex = 0;
            var add = new Button { Content = "Add condition" };
            add.Click += (sender, e) => AddCondition();

            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new TextBlock { Text = "Join the conditions with", VerticalAlignment = VerticalAlignment.Center });
            header.Children.Add(_operation);
            header.Children.Add(add);
            var panel = new DockPanel { Margin = new Thickness(6) };
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            panel.Children.Add(new ScrollViewer { Content = _conditions, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        /// <summary>
        /// Offers caption, name and unique name, then the level's member properties, and starts anew with
        /// one condition.
        /// </summary>
        public void Initialize(List<LevelPropertyInfo> properties)
        {
            _properties = properties;
            _conditions.Children.Clear();
            AddCondition();
        }

        /// <summary>
        /// A FilterOperationGroup with one FilterOperation for each condition, in their order.
        /// </summary>
        public FilterOperationBase GetFilter()
        {
            var result = new FilterOperationGroup
                {
                    Operation = ((FilterOperationItemControl)((ComboBoxItem)_operation.SelectedItem).Content).Operation
                };
            foreach (var condition in _conditions.Children.OfType<Panel>().SelectMany(row => row.Children.OfType<LabelFilterControl>()))
            {
                var filter = condition.Filter;
                result.Operations.Add(new FilterOperation
                    {
                        PropertyName = filter.LevelPropertyName,
                        Condition = filter.FilterType,
                        Value = filter.Text1,
                        Value2 = filter.Text2
                    });
            }
            return result;
        }

        private void AddCondition()
        {
            var condition = new LabelFilterControl();
            if (_properties != null && _properties.Count > 0)
            {
                // Caption, Name and UNIQUE_NAME first, then the level's properties, each name once.
                condition.SetProperties(LabelFilterControl.MemberProperties.Concat(_properties).GroupBy(p => p.Name).Select(g => g.First()));
            }
            var remove = new Button { Content = "\u2715", Margin = new Thickness(4, 0, 0, 0) };
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            row.Children.Add(condition);
            row.Children.Add(remove);
            remove.Click += (sender, e) => _conditions.Children.Remove(row);
            _conditions.Children.Add(row);
        }
    }
}
