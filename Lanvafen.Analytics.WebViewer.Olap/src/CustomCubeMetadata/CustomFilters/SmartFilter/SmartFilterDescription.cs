/*
 * Defines the abstract filter node shared by the label, value and top filters, and a group node
 * that nests further nodes under a GroupOperation to form a tree.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.Utility;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
	/// <summary>
	/// XmlInclude registers the four concrete node types, so XmlSerializer can handle them through
	/// references typed as the abstract base.
	/// </summary>
	[XmlInclude(typeof(LabelFilter))]
	[XmlInclude(typeof(ValueFilter))]
	[XmlInclude(typeof(FilterGroupDescription))]
	[XmlInclude(typeof(TopFilter))]
	public abstract class TreeNodeFilterDescription
	{
		/// <summary>
		/// Each subclass returns its static TypeName here as its JSON "typeName" discriminator.
		/// </summary>
		public abstract string Type { get; }
		public abstract string Parse();
	}

	public class FilterGroupDescription : TreeNodeFilterDescription
	{
		public static string TypeName = "filterGroup";

		[JsonProperty("operation")]
		public GroupOperation Operation { get; set; }

		/// <summary>
		/// Uses the same converter as LevelFilterDescription.Filters, which lets groups hold
		/// further groups.
		/// </summary>
		[JsonProperty("filters"), JsonConverter(typeof(SmartCustomFilterConverter))]
		public List<TreeNodeFilterDescription> Filters { get; set; }

		[JsonProperty("typeName")]
		public override string Type
		{
			get { return TypeName; }
		}

		public override string Parse()
		{
			throw new NotImplementedException();
		}
	}
}
