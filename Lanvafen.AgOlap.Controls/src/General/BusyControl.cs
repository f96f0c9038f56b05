using System.Windows;
using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A running progress bar with a caption under it, shown while something loads.
    /// </summary>
    public class BusyControl : UserControl
    {
        private readonly TextBlock _text;

        public BusyControl()
        {
            var panel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 120, Height = 10 });
            _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 4, 0, 0) };
            panel.Children.Add(_text);
            Content = panel;
        }

        /// <summary>
        /// The caption under the progress bar.
        /// </summary>
        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }
    }
}
