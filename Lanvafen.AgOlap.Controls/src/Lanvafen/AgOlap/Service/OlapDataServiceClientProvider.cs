/*
 * Hands out one cached loader client per provider, created on first request for the address given
 * at construction, with a session id shared by the whole process.
 */
using System;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Service
{
    public class OlapDataServiceClientProvider : IOlapDataServiceClientProvider
    {
        /// <summary>
        /// Generated once when the type is initialised and given to every client as its session id,
        /// so all providers in the process share it.
        /// </summary>
        private static readonly string Id = Guid.NewGuid().ToString();

        private IOlapDataLoaderServiceClient _dataLoader;

        private readonly string _address;

        static OlapDataServiceClientProvider()
        {
            // Defaults to DummyConnectionStringResolver.Instance until another resolver is
            // assigned.
            ConnectionStringResolver = DummyConnectionStringResolver.Instance;
        }
        public static IConnectionStringResolver ConnectionStringResolver { get; set; }

        /// <summary>
        /// Its client calls the service at this address; null keeps the configured one.
        /// </summary>
        public OlapDataServiceClientProvider(string address = null)
        {
            _address = address;
        }

        public IOlapDataLoaderServiceClient GetLoaderService()
        {
            // Created on the first call; later calls return the same client instance.
            return _dataLoader ?? (_dataLoader = CreateClient());
        }
        private OlapDataLoaderServiceClient CreateClient()
        {
            return new OlapDataLoaderServiceClient(Id, _address);
        }
    }
}
