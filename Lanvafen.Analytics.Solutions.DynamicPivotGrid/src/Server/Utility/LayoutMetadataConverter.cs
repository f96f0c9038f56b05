/*
 * A Json.NET converter that reads a JSON array of layout items into a list of BaseItemMetadata. It
 * chooses the concrete class for each element from that element's "type" property. Writing adds
 * nothing of its own and hands the value back to the serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility
{
    public class LayoutMetadataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, so the converter handles whatever member or serializer it is
            // attached to.
            return true;
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // JArray.Load throws if the reader is not positioned on an array. The existingValue
            // argument is ignored, and a new list is always built.
            var jarray = JArray.Load(reader);
            var list = new List<BaseItemMetadata>();
            foreach(var jitem in jarray)
            {
                // Each element must have a "type" property. The checks below compare it exactly
                // and are case-sensitive.
                var type = jitem["type"].ToString();
                if(type == "hierarchy")
                {
                    // Each element is read through its own reader with the same serializer, so
                    // that serializer's settings apply. For example, {"type":"measure",...}
                    // becomes a Measure.
                    list.Add(serializer.Deserialize<Hierarchy>(jitem.CreateReader()));
                    continue;
                }
                if(type == "values")
                {
                    list.Add(serializer.Deserialize<ValuesItemQueryDesigner>(jitem.CreateReader()));
                    continue;
                }

                if(type == "measure")
                {
                    list.Add(serializer.Deserialize<Measure>(jitem.CreateReader()));
                    continue;
                }

                if(type == "namedSet")
                {
                    list.Add(serializer.Deserialize<SetInfo>(jitem.CreateReader()));
                    continue;
                }

                if(type == "level")
                {
                    list.Add(serializer.Deserialize<Level>(jitem.CreateReader()));
                    continue;
                }
                
                if(type == "kpiItem")
                {
                    list.Add(serializer.Deserialize<KpiItem>(jitem.CreateReader()));
                    continue;
                }
                
                if(type == "calculatedMember")
                {
                    list.Add(serializer.Deserialize<CalculatedMember>(jitem.CreateReader()));
                    continue;
                }
                
                if(type == "calculatedNamedSet")
                {
                    list.Add(serializer.Deserialize<CalculatedNamedSet>(jitem.CreateReader()));
                    continue;
                }
                
                // A single unrecognised type aborts the whole read, and no partial list is
                // returned.
                throw new InvalidOperationException();
            }
            
            // Items keep their array order, and an empty array yields an empty list.
            return list;
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
