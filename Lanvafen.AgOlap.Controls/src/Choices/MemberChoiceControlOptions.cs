namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Settings that a host gives every member choice it opens.
    /// </summary>
    public class MemberChoiceControlOptions
    {
        /// <summary>
        /// How many members of a tree level are loaded at a time, the next ones through a "..."
        /// node; 0 loads them all at once.
        /// </summary>
        public int PageSize { get; set; }
    }
}
