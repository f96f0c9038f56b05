/*
 * Edits a label filter through a property combo box, a condition combo box and two text boxes. The
 * constructor fills the properties with MemberProperties and the conditions from
 * ConditionCaptions, then calls Initialize(null). Filter reads the selections back into a new
 * Label_FilterWrapper, and Initialize writes a wrapper into them. Initialize picks among the
 * properties in the box at the time, so SetProperties must come first when other properties are
 * offered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Combo;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner.Filters
{
    /// <summary>
    /// Editor of a label filter: the member property compared (caption, name or unique name unless
    /// other properties are given), the comparison and its text, and a second text for the between
    /// kinds.
    /// </summary>
    public class LabelFilterControl : UserControl
    {
        /// <summary>
        /// In the order of LabelFilterTypes.
        /// </summary>
        private static readonly string[] ConditionCaptions =
            {
                "equals", "does not equal", "is less than", "is less than or equal to", "is greater than",
                "is greater than or equal to", "begins with", "does not begin with", "ends with", "does not end with",
                "contains", "does not contain", "is between", "is between (not including)", "is not between",
                "is not between (not including)"
            };

        private readonly ComboBox _property = new ComboBox { MinWidth = 100, Margin = new Thickness(0, 0, 4, 0) };
        private readonly ComboBox _condition = new ComboBox { MinWidth = 120, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBox _text1 = new TextBox { MinWidth = 80 };
        private readonly TextBlock _and = new TextBlock { Text = "and", Margin = new Thickness(4, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBox _text2 = new TextBox { MinWidth = 80 };

        public LabelFilterControl()
        {
            SetProperties(MemberProperties);
            // Each condition carries the LabelFilterTypes value at its caption's index, so
            // "equals" at index 0 holds (LabelFilterTypes)0.
            _condition.ItemsSource = ConditionCaptions.Select((caption, i) => new ComboBoxItemData<LabelFilterTypes>((LabelFilterTypes)i) { Text = caption }).ToList();
            // Shows or hides the second text each time the condition changes, including when
            // Initialize sets it.
            _condition.SelectionChanged += (sender, e) => UpdateSecondText();

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_property);
            panel.Children.Add(_condition);
            panel.Children.Add(_text1);
            panel.Children.Add(_and);
            panel.Children.Add(_text2);
            Content = panel;
            // Leaves the first property and the condition of value 0 selected; setting the
            // condition also hides the second text.
            Initialize(null);
        }

        /// <summary>
        /// A new filter from what the editor shows; Text2 only for the between kinds.
        /// </summary>
        public Label_FilterWrapper Filter
        {
            get
            {
                // Initialize always selects a condition, falling back to the first, so the cast
                // has an item to read.
                var type = ((ComboBoxItemData<LabelFilterTypes>)_condition.SelectedItem).Data;
                var property = _property.SelectedItem as ComboBoxItemData<string>;
                return new Label_FilterWrapper
                    {
                        FilterType = type,
                        Text1 = _text1.Text,
                        Text2 = IsRange(type) ? _text2.Text : null,
                        LevelPropertyName = property == null ? null : property.Data
                    };
            }
        }

        /// <summary>
        /// Shows the filter; null shows an empty one (the first property, equals).
        /// </summary>
        public void Initialize(Label_FilterWrapper filter)
        {
            // With null, the wrapper's defaults pick the condition of value 0 and, with no
            // matching name, the first property.
            filter = filter ?? new Label_FilterWrapper();
            var properties = _property.Items.Cast<ComboBoxItemData<string>>().ToList();
            // Matched without regard to case: "unique_name" selects UNIQUE_NAME. Without a match
            // the first property is taken, or none when the box is empty.
            _property.SelectedItem = properties.FirstOrDefault(p => string.Equals(p.Data, filter.LevelPropertyName, System.StringComparison.OrdinalIgnoreCase))
                                     ?? properties.FirstOrDefault();
            _condition.SelectedItem = _condition.Items.Cast<ComboBoxItemData<LabelFilterTypes>>().FirstOrDefault(i => i.Data == filter.FilterType)
                                      ?? _condition.Items[0];
            // Texts are kept even while the second box is hidden; Filter then leaves out Text2.
            _text1.Text = filter.Text1 ?? string.Empty;
            _text2.Text = filter.Text2 ?? string.Empty;
        }

        /// <summary>
        /// The properties of every member: caption, name and unique name.
        /// </summary>
        internal static IEnumerable<LevelPropertyInfo> MemberProperties
        {
            get
            {
                // A new array on every read; the captions come from Localization and the names are
                // what the filter stores.
                return new[]
                    {
                        new LevelPropertyInfo(Localization.Olap_Caption, "Caption"),
                        new LevelPropertyInfo(Localization.Olap_Name, "Name"),
                        new LevelPropertyInfo(Localization.Olap_UniqueName, "UNIQUE_NAME")
                    };
            }
        }

        /// <summary>
        /// The member properties offered, named in the filter by Name and shown by Caption.
        /// </summary>
        internal void SetProperties(IEnumerable<LevelPropertyInfo> properties)
        {
            // Replaces the offered properties, so a filter shown earlier must be shown again with
            // Initialize to find its property.
            _property.Items.Clear();
            foreach (var property in properties)
            {
                // An empty caption shows the name instead.
                _property.Items.Add(new ComboBoxItemData<string>(property.Name) { Text = string.IsNullOrEmpty(property.Caption) ? property.Name : property.Caption });
            }
            _property.SelectedIndex = _property.Items.Count > 0 ? 0 : -1;
        }

        private static bool IsRange(LabelFilterTypes type)
        {
            // The four between kinds are the last captions, so every kind from Between on takes
            // two texts.
            return type >= LabelFilterTypes.Between;
        }

        private void UpdateSecondText()
        {
            var item = _condition.SelectedItem as ComboBoxItemData<LabelFilterTypes>;
            // With no condition selected, the second text and "and" stay hidden.
            var visibility = item != null && IsRange(item.Data) ? Visibility.Visible : Visibility.Collapsed;
            _and.Visibility = visibility;
            _text2.Visibility = visibility;
        }
    }
}
