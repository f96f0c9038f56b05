using System;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// The events on which SearchBox takes its SearchText as ActualSearchText.
    /// </summary>
    [Flags]
    public enum UpdateActualSearchTextTrigger
    {
        TextChanged = 1,
        FocusLost = 2,
        EnterPressed = 4,
        All = TextChanged | FocusLost | EnterPressed
    }
}
