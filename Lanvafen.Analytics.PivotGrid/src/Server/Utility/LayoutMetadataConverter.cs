/*
 * Reads a JSON array of layout metadata items into a list of BaseItemMetadata, choosing each
 * element's concrete class from its "type" property. Values are written back with the serializer's
 * normal handling, and no discriminator is added there.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Analytics.WebViewer.Olap;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
	public class LayoutMetadataConverter : JsonConverter
	{
		/// <summary>
		/// Accepts any type. If registered in a serializer's converter list rather than attached to
		/// a member, it would be offered every value.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return true;
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// JArray.Load needs the reader positioned at an array start; a JSON object or scalar
			// here makes it throw.
			JArray itemsArray = JArray.Load(reader);

			List<BaseItemMetadata> retval = new List<BaseItemMetadata>();
			string stype;
			foreach (var i in itemsArray)
			{
				// Matching is exact and case-sensitive, so an element {"type":"level"} becomes a
				// Level, while "Level" falls through to the exception. A missing "type" property
				// gives null, and ToString then throws.
				stype = i["type"].ToString();
				if (stype == "hierarchy")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<Hierarchy>(i.CreateReader()));
				}
                else if (stype == "values")
                {
                    retval.Add((BaseItemMetadata)serializer.Deserialize<ValuesItemQueryDesigner>(i.CreateReader()));
                }
				else if (stype == "measure")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<Measure>(i.CreateReader()));
				}
				else if (stype == "namedSet")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<SetInfo>(i.CreateReader()));
				}
				else if (stype == "level")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<Level>(i.CreateReader()));
				}
				else if (stype == "kpiItem")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<KpiItem>(i.CreateReader()));
				}
				else if (stype == "calculatedMember")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<CalculatedMember>(i.CreateReader()));
				}
				else if (stype == "calculatedNamedSet")
				{
					retval.Add((BaseItemMetadata)serializer.Deserialize<CalculatedNamedSet>(i.CreateReader()));
				}
				else
				{
					// One unrecognised type string stops the whole read, and no partial list is
					// returned.
					throw new InvalidOperationException();
				}
			}
			
			// The result is a List<BaseItemMetadata> whatever objectType was requested.
			return retval;
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}
	}

}
