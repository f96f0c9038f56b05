/*
 * Describes a top or bottom N filter that ranks members by a measure, and renders it as localized
 * text. Parse appends the direction label, the count, the lowercased target kind, and the
 * localized "by" label followed by the measure unique name.
 */
using Newtonsoft.Json;
using Lanvafen.AgOlap;
using System;
using System.Xml.Serialization;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
	public class TopFilter : TreeNodeFilterDescription
	{
		public static string TypeName = "topFilter";

		[JsonProperty("filterType")]
		public TopDataFilterType FilterType { get; set; }
		[JsonProperty("count")]
		public int Count { get; set; }
		[JsonProperty("filterTarget")]
		public TopDataFilterTargetType FilterTarget { get; set; }
		[JsonProperty("measureUniqueName")]
		public string MeasureUniqueName { get; set; }
		[JsonProperty("typeName")]
		public override string Type
		{
			get { return TypeName; }
		}

		public override string Parse()
		{
			System.Resources.ResourceManager manager = Localization.ResourceManager;
			string text = "";

			// верхний/нижний
			if (FilterType == TopDataFilterType.Top)
				text = manager.GetString("Filter_Type_Top");
			else if (FilterType == TopDataFilterType.Bottom)
				text = manager.GetString("Filter_Type_Bottom");
			else throw new NotImplementedException();

			// Count is printed as it is, with no range check. For example, Top with 10, Items and
			// measure X gives "<top> 10 <items> <by> X".
			text += string.Format(" {0}", Count);

			// target type
			string targetType = "";
			// Like the direction check above, any target value not listed here throws
			// NotImplementedException.
			switch (FilterTarget)
			{
				case TopDataFilterTargetType.Items:
					targetType = manager.GetString("Filter_Target_Items");
					break;
				case TopDataFilterTargetType.Percent:
					targetType = manager.GetString("Filter_Target_Percent");
					break;
				case TopDataFilterTargetType.Sum:
					targetType = manager.GetString("Filter_Target_Sum");
					break;
				default:
					throw new NotImplementedException();
			}
			// Only the target word is lowercased, so the direction label keeps the casing of its
			// resource string.
			text += string.Format(" {0}", targetType).ToLower();

			// по мере
			text += string.Format(" {0} {1}", manager.GetString("Filter_Label_By"), MeasureUniqueName);

			return text;
		}
	}
}
