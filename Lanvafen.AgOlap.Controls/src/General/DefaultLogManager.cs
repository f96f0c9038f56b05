using System;
using System.Diagnostics;
using System.Windows.Threading;
using Lanvafen.AgOlap.Utils;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The log service a control uses when it was given none: messages go to the trace listeners
    /// under the sender's type; errors and dialog messages are also shown to the user, on the
    /// control's dispatcher.
    /// </summary>
    public class DefaultLogManager : ILogService
    {
        private readonly Dispatcher _dispatcher;

        public DefaultLogManager(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void LogError(object sender, string message)
        {
            Trace.TraceError("{0}: {1}", Source(sender), message);
            Show(message);
        }

        public void LogError(object sender, Exception exception)
        {
            LogError(sender, exception.Message);
        }

        public void LogWarning(object sender, string message)
        {
            Trace.TraceWarning("{0}: {1}", Source(sender), message);
        }

        public void LogInformation(object sender, string message)
        {
            Trace.TraceInformation("{0}: {1}", Source(sender), message);
        }

        public void LogInformationDialog(object sender, string message)
        {
            LogInformation(sender, message);
            Show(message);
        }

        private static string Source(object sender)
        {
            return sender == null ? string.Empty : sender.GetType().Name;
        }

        private void Show(string message)
        {
            _dispatcher.BeginInvoke(new Action(() => LanvafenMessageWindow.Show(null, message, result => { })));
        }
    }
}
