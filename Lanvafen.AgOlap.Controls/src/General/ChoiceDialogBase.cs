using System;
using System.Windows;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.ValueCopy;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Modal window over a choice control, which is initialized on the first Show; OK raises
    /// DialogOk and the choice stays in ChoiceControl, any other close raises DialogCancel.
    /// </summary>
    public abstract class ChoiceDialogBase<TControl> : IChoiceDialog where TControl : FrameworkElement, new()
    {
        private bool _initialized;

        protected ChoiceDialogBase()
        {
            ChoiceControl = new TControl();
        }

        public TControl ChoiceControl { get; private set; }

        protected abstract string Title { get; }

        protected abstract void InitializeControl();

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
                InitializeControl();
                _initialized = true;
            }
            var window = LanvafenWindowUtils.InitWindow(new FloatingWindow
            {
                Title = Title,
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
