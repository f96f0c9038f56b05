/*
 * Shows one filter description as a horizontal line of area icon, bold hierarchy caption and
 * trimmed description text, with the description's hint as tool tip. The FilterDescription setter
 * moves the PropertyChanged subscription to the new description and redraws, so every later change
 * of that description calls Refresh again. Dispose assigns null, which drops the subscription and
 * blanks the line.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.Filters;

namespace Lanvafen.AgOlap.Controls.List
{
    /// <summary>
    /// One entry of the active-filter list: the area icon, the hierarchy caption and the filter text,
    /// with both as the tool tip. Follows the description's changes until it is replaced or disposed.
    /// </summary>
    public class FilterDescriptionItemControl : UserControl, IDisposable
    {
        private readonly Image _areaImage = new Image { Stretch = Stretch.None, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock _hierarchy = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 4, 0) };
        /// <summary>
        /// Long filter texts are cut with an ellipsis rather than widening the line.
        /// </summary>
        private readonly TextBlock _description = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        private FilterDescription _filterDescription;

        public FilterDescriptionItemControl()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_areaImage);
            panel.Children.Add(_hierarchy);
            panel.Children.Add(_description);
            Content = panel;
        }

        /// <summary>
        /// Null shows nothing.
        /// </summary>
        public FilterDescription FilterDescription
        {
            get { return _filterDescription; }
            set
            {
                // The old description is unhooked first, so a replaced one no longer redraws this
                // control; assigning the same instance again still leaves exactly one
                // subscription.
                if (_filterDescription != null)
                {
                    _filterDescription.PropertyChanged -= OnFilterDescriptionChanged;
                }
                _filterDescription = value;
                if (_filterDescription != null)
                {
                    _filterDescription.PropertyChanged += OnFilterDescriptionChanged;
                }
                // Refresh runs on every assignment, even when the value is unchanged.
                Refresh();
            }
        }

        public void Dispose()
        {
            FilterDescription = null;
        }

        private void OnFilterDescriptionChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            var description = _filterDescription;
            _areaImage.Source = description == null ? null : description.AreaImage;
            // A hierarchy named Date shows as "Date:" in front of the description text.
            _hierarchy.Text = description == null ? string.Empty : description.Hierarchy + ":";
            _description.Text = description == null ? string.Empty : description.Description;
            ToolTip = description == null ? null : description.Hint;
        }
    }
}
