/*
 * Contract for showing errors, information, questions and warnings to the user, with overloads
 * that add a caption. Overloads that take an Action<bool?> hand the user's answer to that callback
 * instead of returning it, so callers continue their work inside the callback.
 */
using System;

namespace Lanvafen.AgOlap.Controls.General
{
    public interface IUIService
    {
        void ShowError(Exception exp);

        void ShowError(string message);

        void ShowError(string caption, string message);

        void ShowInformation(string caption, string text);

        void ShowInformation(string text);

        void ShowInformation(string text, Action<bool?> action);

        void ShowInformation(string caption, string text, string advancedMessage);

        void ShowQuestion(string caption, string text, Action<bool?> action);

        void ShowQuestion(string text, Action<bool?> action);

        void ShowWarning(string caption, string text);

        void ShowWarning(string text);

        void ShowWarning(string text, Action<bool?> action);

    }
}
