using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Null-object log service for a control that was given none: every message is dropped.
    /// Instance is the only object.
    /// </summary>
    internal class DummyLogService : ILogService
    {
        private DummyLogService()
        {
        }

        public static readonly ILogService Instance = new DummyLogService();

        #region Implementation of ILogService

        public void LogError(object sender, string message)
        {
        }

        public void LogError(object sender, Exception exception)
        {
        }

        public void LogWarning(object sender, string message)
        {
        }

        public void LogInformation(object sender, string message)
        {
        }

        public void LogInformationDialog(object sender, string message)
        {
        }

        #endregion
    }
}
