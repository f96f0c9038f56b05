namespace Lanvafen.AgOlap.Controls.RichTextBoxEditor
{
    /// <summary>
    /// Описывает используемые вариант усечения текста за границами
    /// его контейнера.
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
