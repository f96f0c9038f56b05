/*
 * JSON model of a stored report that holds a list of pages. GetStorageEntry copies the envelope
 * into a DescriptionStorageEntry and turns the whole Report, all pages included, into one Content
 * string with XmlSerializationUtility.Obj2XmlStr.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
	public class ReportStorageDescription:IStorageHolder
	{
		[JsonProperty("parentId")]
		public string ParentId { get; set; }

		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("caption")]
		public string Caption { get; set; }

		[JsonProperty("userName")]
		public string UserName { get; set; }

		[JsonProperty("isPublic")]
		public bool IsPublic { get; set; }

		[JsonProperty("icon")]
		public string Icon
		{
			get
			{
				return "report";
			}
		}

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("type")]
		public string Type
		{
			get { return TypeName; }
		}

		/// <summary>
		/// Public mutable field ignored by JSON; Type returns its current value.
		/// </summary>
		[JsonIgnore]
		public string TypeName = "report";

        [JsonProperty("content")]
        public Report Content { get; set; }

        [JsonProperty( "version" )]
        public string Version { get; set; }

        [JsonProperty("index")]
        public string Index { get; set; }

        /// <summary>
        /// Unlike the page variant, FilterKey is not set here because this class has none.
        /// </summary>
        public DescriptionStorageItem GetStorageEntry()
        {
	        return new DescriptionStorageEntry()
	        {
		        Id = this.Id,
		        ParentId = this.ParentId,
		        Caption = this.Caption,
		        IsPublic = this.IsPublic,
		        UserName = this.UserName,
		        Description = this.Description,
		        Version = this.Version,
		        Index = this.Index,
		        Content = XmlSerializationUtility.Obj2XmlStr( this.Content )
	        };
        }
	}

    /// <summary>
    /// Pages is null when "pages" is absent. Each element is the same Page model a single stored
    /// page uses.
    /// </summary>
    public class Report
    {
        [JsonProperty("pages")]
        public List<Page> Pages { get; set; }
    }
}
