/*
 * Same lazy, locked, cached loading as PageStorageProvider, but for reports, read from the
 * "lanvafenPivotGridStorage/reportStorageProvider" section.
 */
using System.Configuration;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage
{
    internal class ReportStorageProvider
    {
        private static readonly object SyncRoot = new object();
        private static volatile IStorageProvider _instance;

        public static IStorageProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Without braces, the lock covers only the following if statement, which holds
                    // the whole second check and the assignment.
                    lock (SyncRoot)
                    if (_instance == null) _instance = GetInstance();
                }
                return _instance;
            }
        }

        private static IStorageProvider GetInstance()
        {
            return (IStorageProvider)ConfigurationManager.GetSection("lanvafenPivotGridStorage/reportStorageProvider");
        }
    }
}
