/*
 * Maps URL strings to metadata managers in a dictionary guarded by a lock on the holder instance,
 * treating a null URL like the empty string.
 */
using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Managers
{
    public class OlapMetadataManagerHolder
    {
        private readonly Dictionary<string, OlapMetadataManagerBase> m_Loaders =
            new Dictionary<string, OlapMetadataManagerBase>();

        public OlapMetadataManagerBase this[string url]
        {
            get
            {
                lock (this)
                {
                    if (string.IsNullOrEmpty(url))
                    {
                        url = string.Empty;
                    }
                    if (this.m_Loaders.ContainsKey(url))
                    {
                        return this.m_Loaders[url];
                    }
                }
                // Unknown keys give null instead of the exception the dictionary indexer would
                // throw.
                return null;
            }
            set
            {
                lock (this)
                {
                    if (string.IsNullOrEmpty(url))
                    {
                        url = string.Empty;
                    }
                    // Assigning to an existing key replaces its manager.
                    this.m_Loaders[url] = value;

                }
            }
        }
    }
}
