namespace garsaNex.UI.Controls
{
    /// <summary>
    /// How TextBlockEx trims text that runs past its width.
    /// </summary>
    public enum TextTrimmingEx
    {
        /// <summary>
        /// None has value 0, so an unset value means no trimming.
        /// </summary>
        None,

        CharacterEllipsis,

        WordEllipsis
    }
}
