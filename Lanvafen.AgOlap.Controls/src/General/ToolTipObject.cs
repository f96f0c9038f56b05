namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The caption and the text of a tooltip.
    /// </summary>
    public class ToolTipObject
    {
        public string Caption { get; set; }

        public string Text { get; set; }
    }
}
