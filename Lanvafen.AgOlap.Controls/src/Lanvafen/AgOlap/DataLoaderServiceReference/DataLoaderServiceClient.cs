using System;
using System.Configuration;
using System.ServiceModel;

namespace Lanvafen.AgOlap.DataLoaderServiceReference
{
    /// <summary>
    /// The client of the site's DataLoaderService.svc (basicHttpBinding), with the event-based
    /// calls of a generated proxy. Its address is the one given, else the appSettings value
    /// "DataLoaderService.Address" of the host's config, else the site on 127.0.0.1:16356.
    /// </summary>
    public class DataLoaderServiceClient : ClientBase<IDataLoaderService>
    {
        private const string AddressSetting = "DataLoaderService.Address";

        private const string DefaultAddress = "http://127.0.0.1:16356/DataLoaderService.svc";

        public event EventHandler<PerformOlapServiceActionCompletedEventArgs> PerformOlapServiceActionCompleted;

        public DataLoaderServiceClient(string address)
            : base(CreateBinding(), new EndpointAddress(address ?? ConfigurationManager.AppSettings[AddressSetting] ?? DefaultAddress))
        {
        }

        /// <summary>
        /// Quotas large enough for the metadata and the cell sets that the service answers.
        /// </summary>
        private static BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue
            };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            return binding;
        }

        /// <summary>
        /// Sends the action; PerformOlapServiceActionCompleted reports the answer, or the error,
        /// with userState.
        /// </summary>
        public void PerformOlapServiceActionAsync(string schemaType, string schema, object userState)
        {
            this.InvokeAsync(
                (args, callback, state) => this.Channel.BeginPerformOlapServiceAction((string)args[0], (string)args[1], callback, state),
                new object[] { schemaType, schema },
                result => new object[] { this.Channel.EndPerformOlapServiceAction(result) },
                state =>
                {
                    var e = (InvokeAsyncCompletedEventArgs)state;
                    var handler = this.PerformOlapServiceActionCompleted;
                    if (handler != null)
                    {
                        handler(this, new PerformOlapServiceActionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
                    }
                },
                userState);
        }
    }
}
