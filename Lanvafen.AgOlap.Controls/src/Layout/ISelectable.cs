/*
 * Contract for an item whose selected state can be read and set.
 */
namespace Lanvafen.AgOlap.Controls.Layout
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
