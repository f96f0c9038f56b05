using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Service
{
    /// <summary>
    /// Both constructors give the base a new provider, so every loader gets its own service client:
    /// at the given url, else at the configured address.
    /// </summary>
    public class OlapDataLoader : OlapDataLoaderBase
    {
        public OlapDataLoader(string url)
            : base(new OlapDataServiceClientProvider(url))
        {
        }

        public OlapDataLoader()
            : base(new OlapDataServiceClientProvider())
        {
        }
    }
}
