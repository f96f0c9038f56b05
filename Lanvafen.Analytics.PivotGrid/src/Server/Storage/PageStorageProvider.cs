/*
 * Lazily loads one IStorageProvider for pages from the
 * "lanvafenPivotGridStorage/pageStorageProvider" configuration section. It caches the provider for
 * the whole process, using double-checked locking on SyncRoot with a volatile field.
 */
using System.Configuration;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage
{
    internal class PageStorageProvider
    {
        private static readonly object SyncRoot = new object();
        private static volatile IStorageProvider _instance;

        public static IStorageProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = GetInstance();
                    }
                }
                return _instance;
            }
        }

        private static IStorageProvider GetInstance()
        {
            // GetSection returns null for a missing section, which leaves _instance null so the
            // next access tries again. A section of another type makes the cast throw
            // InvalidCastException.
            return (IStorageProvider)ConfigurationManager.GetSection("lanvafenPivotGridStorage/pageStorageProvider");
        }
    }
}
