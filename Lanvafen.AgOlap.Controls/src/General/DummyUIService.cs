using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Null-object UI service for a control that was given none: no message is shown, and a
    /// callback runs at once with null, as for a message closed without an answer. Instance is
    /// the only object.
    /// </summary>
    internal class DummyUIService : IUIService
    {
        private DummyUIService()
        {
        }

        public static readonly IUIService Instance = new DummyUIService();

        #region Implementation of IUIService

        public void ShowError(Exception exp)
        {
        }

        public void ShowError(string message)
        {
        }

        public void ShowError(string caption, string message)
        {
        }

        public void ShowInformation(string caption, string text)
        {
        }

        public void ShowInformation(string text)
        {
        }

        public void ShowInformation(string text, Action<bool?> action)
        {
            action(null);
        }

        public void ShowInformation(string caption, string text, string advancedMessage)
        {
        }

        public void ShowQuestion(string caption, string text, Action<bool?> action)
        {
            action(null);
        }

        public void ShowQuestion(string text, Action<bool?> action)
        {
            action(null);
        }

        public void ShowWarning(string caption, string text)
        {
        }

        public void ShowWarning(string text)
        {
        }

        public void ShowWarning(string text, Action<bool?> action)
        {
            action(null);
        }

        #endregion
    }
}
