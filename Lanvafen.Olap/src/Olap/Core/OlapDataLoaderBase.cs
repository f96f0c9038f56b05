/*
 * Sends OLAP requests to a data service and reports each answer through a DataLoaded event, which
 * can be routed back to the object that asked. Public LoadData wraps sender and state in a
 * CustomWrapper. When UseMetadataCache is on, metadata queries go to a shared
 * OlapMetadataManagerBase; all other requests are serialized to XML and sent by
 * PerformOlapServiceAction. The completion handler unwraps the state, keeps session ids per
 * connection in the static IdHolder, decompresses archived content and turns failures into error
 * results before raising DataLoaded. Session ids and the metadata manager are static, so all
 * loader instances share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Exceptions;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Olap.Core
{
    /// <summary>
    /// Maps a connection id to its session id under a lock; reading an unknown id returns null, and
    /// writing replaces any earlier id.
    /// </summary>
    public class SessionHolder
    {
        private Dictionary<string, string> m_Sessions = new Dictionary<string, string>();

        public string this[string connectionId]
        {

            get
            {
                // Locking on the instance serializes reads and writes; a null connectionId throws
                // ArgumentNullException from the dictionary.
                lock (this)
                {
                    if (m_Sessions.ContainsKey(connectionId))
                    {
                        return m_Sessions[connectionId];
                    }
                }
                return null;
            }
            set
            {
                lock (this)
                {
                    m_Sessions[connectionId] = value;
                }
            }
        }
    }

    public class OlapDataLoaderBase : IDataLoader
    {
        private readonly IOlapDataServiceClientProvider _olapDataServiceClientProvider;
        /// <summary>
        /// One metadata manager is kept for all instances, under the fixed key URL.
        /// </summary>
        internal static OlapMetadataManagerHolder MetadataLoaderHolder = new OlapMetadataManagerHolder();
        internal static SessionHolder IdHolder = new SessionHolder();

        public static bool UseMetadataCache
        {
            get;
            set;
        }

        public OlapDataLoaderBase(IOlapDataServiceClientProvider olapDataServiceClientProvider)
        {
            _olapDataServiceClientProvider = olapDataServiceClientProvider;
        }

        /// <summary>
        /// Relays the metadata manager's answer, unwrapping the CustomWrapper built by public
        /// LoadData so the event reaches the original sender with its original state.
        /// </summary>
        void MetadataLoader_DataLoaded(object sender, Common.DataLoaderEventArgs e)
        {
            CustomWrapper<object, object> customWrapper = e.UserState as CustomWrapper<object, object>;
            Raise_DataLoaded(customWrapper != null ? customWrapper.Object1 : null, 
                new DataLoaderEventArgs(e.Result, e.Error, customWrapper != null ? customWrapper.Object2 : e.UserState));
        }

        public void LoadData(object sender, OlapActionBase schema, object state)
        {
            // The wrapper carries the sender with the state through the round trip, so the answer
            // can be delivered to that sender alone.
            LoadData(schema, new CustomWrapper<object, object>(sender, state));
        }

        private void LoadData(OlapActionBase schema, object state)
        {
            if (UseMetadataCache)
            {
                MetadataQuery query = schema as MetadataQuery;
                if (query != null)
                {
                    // Null from the holder is taken to mean there is no manager yet, so one is
                    // created and stored.
                    OlapMetadataManagerBase loader = MetadataLoaderHolder["URL"];
                    if (loader == null)
                    {
                        loader = new OlapMetadataManagerBase(_olapDataServiceClientProvider);
                        MetadataLoaderHolder["URL"] = loader;
                    }
                    // Removing before adding keeps exactly one subscription of this handler
                    // however many requests pass through, so each answer is relayed once.
                    loader.DataLoaded -= MetadataLoader_DataLoaded;
                    loader.DataLoaded += MetadataLoader_DataLoaded;

                    loader.LoadMetadata(this, query, state);
                    return;
                }
            }

            MdxQueryArgs args = schema as MdxQueryArgs;
            if (args != null)
            {
                // Attaches the session id last reported for this connection, or null if none has
                // been seen yet.
                args.SessionId = IdHolder[args.Connection];                
            }

            string xml = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility
                .Obj2XmlStr(schema, "Lanvafen.UILibrary.Olap");

            // The name of the action type selects the service action.
            PerformOlapServiceAction(schema.ActionType.ToString(), xml, state);
        }

        /// <summary>
        /// Sends a request, as XML, as the service's action of that type; its answer raises DataLoaded
        /// (for the sender of a CustomWrapper state, with the wrapped state).
        /// </summary>
        protected void PerformOlapServiceAction(string schemaType, string xml, object state)
        {
            var client = _olapDataServiceClientProvider.GetLoaderService();

            // Removing first avoids a second subscription when the provider hands back the same
            // client again, which would raise DataLoaded twice for one answer.
            client.PerformOlapServiceActionCompleted -= OnPerformOlapServiceActionCompleted;
            client.PerformOlapServiceActionCompleted += OnPerformOlapServiceActionCompleted;

            client.PerformOlapServiceActionAsync(schemaType, xml, state);
        }

        void OnPerformOlapServiceActionCompleted(object sender, PerformOlapServiceActionCompletedEventArgs e)
        {
            // On a transport error, result stays null and the error is passed on as the exception.
            InvokeResultDescriptor result = null;
            if (e.Error == null)
            {
                result = InvokeResultDescriptor.Deserialize(e.Result);
            }

            // Requests from public LoadData carry a CustomWrapper, which is split back into sender
            // and state; any other state is passed on with no target, so every handler sees it.
            CustomWrapper<object, object> customWrapper = e.UserState as CustomWrapper<object, object>;
            if (customWrapper != null)
            {
                OnPerformOlapServiceActionCompletedImpl(customWrapper.Object1, customWrapper.Object2, result, e.Error);
            }
            else
            {
                OnPerformOlapServiceActionCompletedImpl(null, e.UserState, result, e.Error);
            }
        }

        void OnPerformOlapServiceActionCompletedImpl(object sender, object userState, InvokeResultDescriptor result, Exception exception)
        {
            if (result != null)
            {
                // Both headers must be present and non-null before the session id is recorded for
                // that connection, where later MdxQueryArgs on it pick it up.
                if (result.Headers.Contains("SessionId") && result.Headers.Contains("ConnectionId"))
                {
                    var sessionIdHeader = result.Headers["SessionId"];
                    var connectionId = result.Headers["ConnectionId"];
                    if (connectionId != null && sessionIdHeader != null)
                    {
                        IdHolder[connectionId.Value] = sessionIdHeader.Value;
                    }
                }
                try
                {
                    // Archived content is Base64 zipped text; once it is unpacked, IsArchive is
                    // cleared so the flag matches the plain content.
                    if (result.IsArchive)
                    {
                        result.Content = Lanvafen.ZipLib.ZipCompressor.DecompressFromBase64String(result.Content);
                        result.IsArchive = false;
                    }
                }
                catch (OutOfMemoryException)
                {
                    // Running out of memory while unpacking becomes an error result with a
                    // localized message and no exception object. Any other failure becomes an
                    // error result carrying the exception and its message. Either way the event is
                    // raised at once and the steps below are skipped.
                    result.ContentType = InvokeContentType.Error;
                    result.Content = Localization.QueryOutOfMemory;

                    OnPerformOlapServiceActionCompleted(sender, userState, result, null);
                    return;
                }
                catch (Exception ex)
                {
                    result.ContentType = InvokeContentType.Error;
                    result.Content = ex.Message;

                    OnPerformOlapServiceActionCompleted(sender, userState, result, ex);
                    return;
                }

                // A server-side ADOMD error becomes an Error result with its localized message,
                // and an AdomdResponseException replaces any exception passed in.
                if (result.ContentType == InvokeContentType.AdomdException)
                {
                    var error = ADOMDException.Deserialize(result.Content);
                    exception = new AdomdResponseException(error);

                    result.Content = error.LocalizedErrorMessage;
                    result.ContentType = InvokeContentType.Error;
                }
            }

            OnPerformOlapServiceActionCompleted(sender, userState, result, exception);
        }

        /// <summary>
        /// Subclasses can override this to act on every answer; the base raises DataLoaded, aimed
        /// at sender when it is not null.
        /// </summary>
        protected virtual void OnPerformOlapServiceActionCompleted(object sender, object userState, InvokeResultDescriptor result, Exception exception)
        {
            Raise_DataLoaded(sender, new DataLoaderEventArgs(result, exception, userState));
        }

        public event EventHandler<DataLoaderEventArgs> DataLoaded;

        /// <summary>
        /// Raises the data loaded event.
        /// </summary>
        /// <param name="args">
        /// The <see cref="DataLoaderEventArgs"/> object.
        /// </param>
        private void Raise_DataLoaded(object target, DataLoaderEventArgs args)
        {
            // The handler list is read into a local so it cannot change between the null check and
            // the call. With a target, only handlers on that object run, through DynamicInvoke;
            // without one, all run.
            var h = DataLoaded;
            if (h != null)
            {
                if (target != null)
                {
                    var delegates = h.GetInvocationList();
                    if (delegates != null)
                    {
                        foreach (var d in delegates)
                        {
                            if (d.Target == target)
                            {
                                d.DynamicInvoke(this, args);
                            }
                        }
                    }
                }
                else
                {
                    h(this, args);
                }
            }
        }
    }
}
