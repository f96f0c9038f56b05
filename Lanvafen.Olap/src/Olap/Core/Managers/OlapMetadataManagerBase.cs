/*
 * Caches cube lists and cube metadata per connection and answers metadata queries from that cache
 * through the DataLoaded event. LoadMetadata checks the cache for a GetCubes or GetCubeMetadata
 * query and raises DataLoaded at once on a hit. Otherwise it hands a null result on to
 * PerformOlapServiceActionCompleted. PerformOlapServiceActionCompleted stores cube lists and cube
 * metadata from a result into m_Metadata, then raises DataLoaded, sent to one subscriber when the
 * state names a target. Clear empties the whole cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Managers
{
    public class OlapMetadataManagerBase
    {
        private readonly IOlapDataServiceClientProvider _olapDataServiceClientProvider;

        /// <summary>
        /// Maps a connection string to its cubes, keyed by cube name; the inner dictionary's
        /// IsLoaded says the whole cube list for that connection has been stored.
        /// </summary>
        private readonly Dictionary<string, CustomDictionary<string, CubeDefInfo>> m_Metadata = new Dictionary<string, CustomDictionary<string, CubeDefInfo>>();

        public OlapMetadataManagerBase(IOlapDataServiceClientProvider olapDataServiceClientProvider)
        {
            _olapDataServiceClientProvider = olapDataServiceClientProvider;
        }

        /// <summary>
        /// Does nothing and raises no event when schema is null or has no connection. A GetCubes
        /// hit needs the list flag to be set. A GetCubeMetadata hit needs the cube entry with its
        /// own IsLoaded. Every other case, including other query types, leaves result null and
        /// passes it on.
        /// </summary>
        public void LoadMetadata(object sender, MetadataQuery schema, object state)
        {
            if (schema != null && !string.IsNullOrEmpty(schema.Connection))
            {
                InvokeResultDescriptor result = null;
                if (m_Metadata.ContainsKey(schema.Connection))
                {
                    var metadata = m_Metadata[schema.Connection];
                    switch (schema.QueryType)
                    {
                        case MetadataQueryType.GetCubes:
                            {
                                if (metadata != null && metadata.IsLoaded)
                                {
                                    // The cached cubes are answered as one XML string of the list,
                                    // in dictionary order.
                                    result = new InvokeResultDescriptor(
                                        XmlSerializationUtility.Obj2XmlStr(metadata.Values.ToList()), InvokeContentType.MultidimData);
                                    Raise_DataLoaded(sender, new DataLoaderEventArgs(result, null, state));
                                    return;
                                }
                                break;
                            }

                        case MetadataQueryType.GetCubeMetadata:
                            {
                                if (metadata != null && metadata.ContainsKey(schema.CubeName) &&
                                    metadata[schema.CubeName].IsLoaded)
                                {
                                    // The raw content kept in Tag when the metadata arrived is
                                    // returned unchanged; the cube is serialized again only when
                                    // it has no Tag.
                                    result = new InvokeResultDescriptor(
                                        metadata[schema.CubeName].Tag != null ? metadata[schema.CubeName].Tag.ToString() : metadata[schema.CubeName].Serialize(), InvokeContentType.MultidimData);
                                    Raise_DataLoaded(sender, new DataLoaderEventArgs(result, null, state));
                                    return;
                                }
                                break;
                            }
                    }
                }
                PerformOlapServiceActionCompleted(result, state);
            }
        }

        void PerformOlapServiceActionCompleted(InvokeResultDescriptor result, object state)
        {
            // Only a UserSchemaWrapper state leads to storing or raising an event; with any other
            // state this method does nothing.
            var userState = state as UserSchemaWrapper<MetadataQuery, CustomWrapper<object, object>>;
            if (userState != null)
            {
                if (result.ContentType == InvokeContentType.MultidimData)
                {
                    switch (userState.Schema.QueryType)
                    {
                        case MetadataQueryType.GetCubes:
                            {
                                var cubeDefs =
                                    XmlSerializationUtility.XmlStr2Obj<List<CubeDefInfo>>(result.Content);
                                if (cubeDefs != null)
                                {
                                    if (!m_Metadata.ContainsKey(userState.Schema.Connection))
                                    {
                                        m_Metadata[userState.Schema.Connection] = new CustomDictionary<string, CubeDefInfo>();
                                    }
                                    // Cubes already present keep their entry, so full metadata
                                    // stored earlier is not replaced by a list entry. New entries
                                    // are marked not loaded, so a later GetCubeMetadata query for
                                    // them misses the cache.
                                    foreach (CubeDefInfo cubeDef in cubeDefs)
                                    {
                                        if (!m_Metadata[userState.Schema.Connection].ContainsKey(cubeDef.Name))
                                        {
                                            cubeDef.IsLoaded = false;
                                            m_Metadata[userState.Schema.Connection][cubeDef.Name] = cubeDef;
                                        }
                                    }
                                    m_Metadata[userState.Schema.Connection].IsLoaded = true;
                                }
                                break;
                            }

                        case MetadataQueryType.GetCubeMetadata:
                            {
                                var cubeDef = CubeDefInfo.Deserialize(result.Content);
                                if (cubeDef != null)
                                {
                                    if (!m_Metadata.ContainsKey(userState.Schema.Connection))
                                    {
                                        m_Metadata[userState.Schema.Connection] = new CustomDictionary<string, CubeDefInfo>();
                                    }
                                    // Keeping the raw content lets a later cache hit return
                                    // exactly the text that was received; this entry replaces any
                                    // list entry of the same name.
                                    cubeDef.Tag = result.Content;
                                    m_Metadata[userState.Schema.Connection][cubeDef.Name] = cubeDef;
                                }
                                break;
                            }
                    }
                }

                // UserData carries the target in Object1 and the caller's state in Object2;
                // without UserData the event goes to all subscribers with the state as given.
                Raise_DataLoaded(userState.UserData != null ? userState.UserData.Object1 : null,
                    new DataLoaderEventArgs(result, null, userState.UserData != null ? userState.UserData.Object2 : state));
            }
        }

        public event EventHandler<DataLoaderEventArgs> DataLoaded;

        /// <summary>
        /// With a target, only handlers whose delegate Target is that same object are called,
        /// through DynamicInvoke, which wraps handler exceptions in TargetInvocationException.
        /// Static handlers have a null Target and are skipped. Without a target every handler is
        /// called.
        /// </summary>
        private void Raise_DataLoaded(object target, DataLoaderEventArgs args)
        {
            var datasourceSchemaLoadedHandler = DataLoaded;
            if (datasourceSchemaLoadedHandler != null)
            {
                if (target != null)
                {
                    var delegates = datasourceSchemaLoadedHandler.GetInvocationList();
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
                    datasourceSchemaLoadedHandler(this, args);
                }
            }
        }

        public void Clear()
        {
            m_Metadata.Clear();
        }

        /// <summary>
        /// A dictionary with one extra flag, IsLoaded, which the cube cache uses to mark a
        /// connection's cube list as complete.
        /// </summary>
        internal class CustomDictionary<TKey, TValue> : Dictionary<TKey, TValue>
        {
            public bool IsLoaded;
        }
    }
}
