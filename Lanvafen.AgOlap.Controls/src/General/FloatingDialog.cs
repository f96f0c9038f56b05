using System;
using garsaNex.UI;
using garsaNex.UI.Controls;
using Lanvafen.AgOlap.Controls.Buttons;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A floating window with a standard set of buttons, whose result reads as a
    /// FloatingDialogResult.
    /// </summary>
    public class FloatingDialog : FloatingWindow
    {
        private FloatingDialogButtons _buttons;

        /// <summary>
        /// Setting it puts the matching buttons into the window.
        /// </summary>
        public new FloatingDialogButtons Buttons
        {
            get { return _buttons; }
            set
            {
                switch (value)
                {
                    case FloatingDialogButtons.OkCancel:
                        base.Buttons = CommonWindowButtons.OkCancelButtons;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
                _buttons = value;
            }
        }

        /// <summary>
        /// Ok only when the window was closed with a true DialogResult, that is by its OK button.
        /// </summary>
        public FloatingDialogResult FloatingDialogResult
        {
            get { return DialogResult == true ? FloatingDialogResult.Ok : FloatingDialogResult.Cancel; }
        }
    }
}
