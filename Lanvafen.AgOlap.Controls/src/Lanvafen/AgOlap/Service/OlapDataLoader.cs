using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Service
{
    /// <summary>
    /// Both constructors give the base a new provider, so every loader gets its own service client.
    /// </summary>
    public class OlapDataLoader : OlapDataLoaderBase
    {
        public OlapDataLoader(string url)
            : base(new OlapDataServiceClientProvider())
        {
        }

        public OlapDataLoader()
            : base(new OlapDataServiceClientProvider())
        {
        }
    }
}
