namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Base of the OLAP controls whose content is a tree.
    /// </summary>
    public class AgTreeControlBase : AgControlBase
    {
    }
}
