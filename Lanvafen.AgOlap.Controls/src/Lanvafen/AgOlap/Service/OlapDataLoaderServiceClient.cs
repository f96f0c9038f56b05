/*
 * Adapts the generated service client to IOlapDataLoaderServiceClient: calls pass straight
 * through, and each completion is raised again with the core library's event args type. A nested
 * endpoint behaviour registers itself as a message inspector and adds a SessionId header to every
 * outgoing request, and each operation gets a five-minute timeout.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Lanvafen.AgOlap.DataLoaderServiceReference;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using PerformOlapServiceActionCompletedEventArgs = Lanvafen.Olap.Core.Interfaces.PerformOlapServiceActionCompletedEventArgs;

namespace Lanvafen.AgOlap.Service
{
    internal class OlapDataLoaderServiceClient : IOlapDataLoaderServiceClient
    {
        private readonly DataLoaderServiceClient _client;

        public event EventHandler<PerformOlapServiceActionCompletedEventArgs> PerformOlapServiceActionCompleted;

        public OlapDataLoaderServiceClient(string sessionId, string address)
        {
            _client = new DataLoaderServiceClient(address);
            // Added before InnerChannel is touched on the next line, as endpoint behaviours are
            // applied when the client's channel is first set up.
            _client.Endpoint.Behaviors.Add(new EndpointBehavior(sessionId));

            _client.InnerChannel.OperationTimeout = TimeSpan.FromMinutes(5);

            _client.PerformOlapServiceActionCompleted += (o, e) =>
                {
                    // Result is read only when there is no error, since the generated Result
                    // property rethrows a set error; subscribers then get a null result with the
                    // error.
                    OnPerformOlapServiceActionCompleted(new PerformOlapServiceActionCompletedEventArgs(
                        e.Error != null ? null : e.Result,
                        e.Error,
                        e.Cancelled,
                        e.UserState));
                };
        }
        private void OnPerformOlapServiceActionCompleted(PerformOlapServiceActionCompletedEventArgs e)
        {
            var handler = PerformOlapServiceActionCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void PerformOlapServiceActionAsync(string schemaType, string schema, object userState)
        {
            _client.PerformOlapServiceActionAsync(schemaType, schema, userState);
        }
        private class EndpointBehavior : IEndpointBehavior, IClientMessageInspector
        {
            private readonly string _sessionId;
            public EndpointBehavior(string sessionId)
            {
                _sessionId = sessionId;
            }
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            { }
            public void AfterReceiveReply(ref Message reply, object correlationState)
            { }
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                // The behaviour serves as its own inspector, so BeforeSendRequest runs on every
                // request through this endpoint.
                clientRuntime.MessageInspectors.Add(this);
            }
            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            { }
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                // Header named SessionId with an empty namespace; returning null passes no
                // correlation state, and AfterReceiveReply ignores the reply anyway.
                request.Headers.Add(MessageHeader.CreateHeader("SessionId", "", _sessionId));
                return null;
            }
            public void Validate(ServiceEndpoint endpoint)
            { }
        }
    }
}
