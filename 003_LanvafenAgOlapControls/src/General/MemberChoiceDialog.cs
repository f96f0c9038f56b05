using System;
using System.Windows;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.ValueCopy;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Modal window over a MemberChoiceControl, which is initialized on the first Show; OK raises
    /// DialogOk and the choice stays in ChoiceControl, any other close raises DialogCancel.
    /// </summary>
    public class MemberChoiceDialog : IChoiceDialog
    {
        private bool _initialized;

        public MemberChoiceDialog()
        {
            ChoiceControl = new MemberChoiceControl();
        }

        public MemberChoiceControl ChoiceControl { get; private set; }

        /// <summary>
        /// Whatever the caller keeps with the dialog.
        /// </summary>
        public object Tag { get; set; }

        public event EventHandler DialogOk;

        public event EventHandler DialogCancel;

        public void Show()
        {
            if (!_initialized)
            {
                ChoiceControl.Initialize();
                _initialized = true;
            }
            var window = LanvafenWindowUtils.InitWindow(new FloatingWindow
            {
                Title = ChoiceControl.HierarchyUniqueName,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Buttons = CommonWindowButtons.OkCancelButtons,
                Width = 500,
                Height = 400,
                Content = ChoiceControl
            }, null);
            window.ShowDialog(result =>
            {
                // The control is kept for the next Show, which puts it in a new window.
                window.Content = null;
                var handler = result == true ? DialogOk : DialogCancel;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }
    }
}
