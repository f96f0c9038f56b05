/*
 * Contract for a control that reports whether it is ready for selection.
 */
namespace Lanvafen.AgOlap.Controls.General
{
    public interface IChoiceControl
    {
        bool IsReadyToSelection { get; }
    }
}
