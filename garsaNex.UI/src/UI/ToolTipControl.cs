using System;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.UI
{
    /// <summary>
    /// Tooltip content of a bold caption above a text. Dispose takes it out of the tooltip that shows it.
    /// </summary>
    public class ToolTipControl : ContentControl, IDisposable
    {
        private readonly TextBlock caption = new TextBlock { FontWeight = FontWeights.Bold };
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public ToolTipControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(caption);
            panel.Children.Add(text);
            Content = panel;
        }

        public string Caption
        {
            get { return caption.Text; }
            set { caption.Text = value; }
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public void Dispose()
        {
            var toolTip = Parent as ToolTip;
            if (toolTip != null && toolTip.Content == this)
                toolTip.Content = null;
        }
    }
}
