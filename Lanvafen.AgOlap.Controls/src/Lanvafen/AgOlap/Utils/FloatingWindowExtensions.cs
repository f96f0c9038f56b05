/*
 * Adds a callback form of ShowDialog that passes the window's DialogResult to a callback once the
 * window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lanvafen.AgOlap.Controls.General;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Utils
{
    static class FloatingWindowExtensions
    {
        public static void ShowDialog(this WindowBaseXm window, Action<bool?> onDialogResult)
        {
            // The handler starts as null so the lambda can refer to itself. It detaches itself
            // before calling back, so each call fires exactly once. It is attached before
            // ShowDialog so that an immediate close is still seen.
            EventHandler closed = null;
            closed = (sender, args) =>
                         {
                             window.Closed -= closed;
                             onDialogResult(window.DialogResult);
                         };
            window.Closed += closed;
            window.ShowDialog();
        }
    }
}
