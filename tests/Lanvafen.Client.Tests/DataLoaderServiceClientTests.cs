using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Lanvafen.AgOlap.Service;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Xunit;

namespace Lanvafen.Client.Tests
{
    // Not beside VirtualListTests: under Mono the WCF host here holds the thread pool that the virtual list's answers need.
    [Collection("Thread pool")]
    public class DataLoaderServiceClientTests
    {
        /// <summary>
        /// The client's host, in a domain whose config file names the service's address.
        /// </summary>
        public class ClientHost : MarshalByRefObject
        {
            /// <summary>
            /// A null url takes the configured address.
            /// </summary>
            public string LoadSalesMetadata(string url)
            {
                var args = CommandHelper.CreateGetCubeMetadataArgs("Data Source=localhost;Catalog=Sample", "Sales", MetadataQueryType.GetCubeMetadata);
                return (url == null ? new OlapDataLoader() : new OlapDataLoader(url)).CreateLoadTask(args).Result;
            }
        }

        private static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/DataLoaderService.svc";
            listener.Stop();
            return address;
        }

        private static ServiceHost OpenService(string address)
        {
            // The site's service as its Web.config hosts it.
            var host = new ServiceHost(typeof(DataLoaderService));
            host.AddServiceEndpoint(typeof(IDataLoaderService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        [Fact]
        public void OlapDataLoader_GetsTheSampleCubesMetadataFromTheSitesService()
        {
            var address = FreeAddress();
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key='DataLoaderService.Address' value='" + address + "' /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("client", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            var host = OpenService(address);
            try
            {
                var client = (ClientHost)domain.CreateInstanceAndUnwrap(typeof(ClientHost).Assembly.FullName, typeof(ClientHost).FullName);

                var cube = CubeDefInfo.Deserialize(client.LoadSalesMetadata(null));

                Assert.Equal("Sales", cube.Name);
                Assert.Equal(new[] { "Date", "Geography", "Product" }, cube.Dimensions.Select(d => d.Name).Where(n => n != "Measures").OrderBy(n => n));
                Assert.Equal(new[] { "Order Count", "Sales Amount" }, cube.Measures.Select(m => m.Name).OrderBy(n => n));

                // A loader given the service's url calls it there, not at the configured address
                // where nothing answers any more.
                host.Close();
                var url = FreeAddress();
                host = OpenService(url);
                Assert.Equal("Sales", CubeDefInfo.Deserialize(client.LoadSalesMetadata(url)).Name);
            }
            finally
            {
                host.Close();
                // The domain stays loaded: under Mono, a WCF client of a later domain crashes the process once one is unloaded.
                File.Delete(config);
            }
        }
    }
}
