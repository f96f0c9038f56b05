/*
 * JSON models of a stored page. PageStorageDescription is the envelope holding ids, owner,
 * visibility and order; Page is its content, and Layout holds the filter, row, column and data
 * axis items. GetStorageEntry flattens the envelope into a DescriptionStorageEntry and turns Page
 * into one string with XmlSerializationUtility.Obj2XmlStr. VersionReportController later edits
 * that string for entries without a version.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Settings;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Slicer;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
	public class PageStorageDescription:IStorageHolder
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

		/// <summary>
		/// Pages report the same "report" icon as ReportStorageDescription, so only Type tells the
		/// two apart in JSON.
		/// </summary>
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
			get
			{
				return TypeName;
			}
		}

		/// <summary>
		/// A public mutable field, not a constant, and ignored by JSON, so Type returns whatever
		/// value is assigned here at run time.
		/// </summary>
		[JsonIgnore]
		public string TypeName = "page";

        [JsonProperty("content")]
        public Page Content { get; set; }

		[JsonProperty("filterKey")]
		public string FilterKey { get; set; }

		[JsonProperty( "version" )]
		public string Version { get; set; }

        [JsonProperty("index")]
        public string Index { get; set; }

        /// <summary>
        /// Copies the same fields as ReportStorageDescription, plus FilterKey.
        /// DeleteValuePlacementLayoutModeDataViewer scans the content string built here for
        /// "&lt;PlacementLayoutModeDataViewer&gt;" start tags.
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
				FilterKey = this.FilterKey,
			    Version = this.Version,
                Index = this.Index,
				Content = XmlSerializationUtility.Obj2XmlStr( this.Content )
            };
        }
    }

    public class Layout
    {
        /// <summary>
        /// Each axis list is read and written through LayoutMetadataConverter, applied to the whole
        /// list value of that property.
        /// </summary>
        [JsonConverter(typeof(LayoutMetadataConverter))]
        [JsonProperty("filters")]
        public List<BaseItemMetadata> Filters { get; set; }

        [JsonConverter(typeof(LayoutMetadataConverter))]
        [JsonProperty("rows")]
        public List<BaseItemMetadata> Rows { get; set; }

        [JsonConverter(typeof(LayoutMetadataConverter))]
        [JsonProperty("columns")]
        public List<BaseItemMetadata> Columns { get; set; }

        [JsonConverter(typeof(LayoutMetadataConverter))]
        [JsonProperty("data")]
        public List<BaseItemMetadata> Data { get; set; }
    }

    public class Page
    {
        /// <summary>
        /// Id is a Guid, so "id" in the JSON must parse as a GUID or deserialization fails.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        [JsonProperty("cubeName")]
        public string CubeName { get; set; }
        
        [JsonProperty("caption")]
        public string Caption { get; set; }
        
        /// <summary>
        /// The backing field starts as true, so JSON without "autoExecuteMdxQuery" keeps this on.
        /// The plain auto-property bools on Page fall back to false instead. The JSON key also
        /// differs from the property name.
        /// </summary>
        private bool _autoExecuteQuery = true;
        [JsonProperty("autoExecuteMdxQuery")]
        public bool AutoExecuteQuery
        {
            get { return _autoExecuteQuery; }
            set { _autoExecuteQuery = value; }
        }

        [JsonProperty("layout")]
        public Layout Layout { get; set; }

        [JsonProperty("calculatedMembers")]
        public List<CalculatedMemberDescription> CalculatedMembers { get; set; }
        
        [JsonProperty("calculatedNamedSets")]
        public List<CalculatedNamedSetDescription> CalculatedNamedSets { get; set; }

        [JsonProperty("queryDesignerSetting")]
        public QueryDesignerSetting QueryDesignerSetting { get; set; }


        [JsonProperty("loadStateFromHistory")]
        public bool LoadStateFromHistory { get; set; }

        [JsonProperty("actions")]
        public List<ActionHeaderDescription> Actions { get; set; }

        [JsonProperty("extensionSettings")]
        public ExtensionSettings ExtensionSettings { get; set; }

        /// <summary>
        /// VersionReportController strips elements carrying this property's name from the content
        /// strings of unversioned entries.
        /// </summary>
        [JsonProperty("placementLayoutModeDataViewer")]
        public PlacementLayoutModeDataViewer PlacementLayoutModeDataViewer { get; set; }

        [JsonProperty("placementLayoutModeQueryDesigner")]
        public PlacementLayoutModeQueryDesigner PlacementLayoutModeQueryDesigner { get; set; }

        [JsonProperty("isVisibleActiveFilters")]
        public bool IsVisibleActiveFilters { get; set; }

        [JsonProperty("customCellsConditions")]
        public List<CellConditionsDescriptor> CustomCellsConditions { get; set; }

        [JsonProperty("selectedMeasureGroupName")]
        public string SelectedMeasureGroupName { get; set; }


        [JsonProperty("initialQuery")]
        public string InitialQuery { get; set; }

        [JsonProperty("initialSourceType")]
        public InitialSourceType InitialSourceType { get; set; }

        [JsonProperty("isEnabledWhatIfAnalysis")]
        public bool IsEnabledWhatIfAnalysis { get; set; }

        /// <summary>
        /// The flag and CurrentUpdateScriptTemplate are separate properties, so a template string
        /// can be present while the flag is false.
        /// </summary>
        [JsonProperty("useCustomUpdateScriptTemplate")]
        public bool UseCustomUpdateScriptTemplate { get; set; }

        [JsonProperty("useChangesCache")]
        public bool UseChangesCache { get; set; }

        [JsonProperty("currentUpdateScriptTemplate")]
        public string CurrentUpdateScriptTemplate { get; set; }

        /// <summary>
        /// Same default-true pattern as AutoExecuteQuery: a missing "showMetadataAndQueryDesigner"
        /// key leaves it true.
        /// </summary>
        private bool _showMetadataAndQueryDesigner = true;
        [JsonProperty("showMetadataAndQueryDesigner")]
        public bool ShowMetadataAndQueryDesigner
        {
            get { return _showMetadataAndQueryDesigner; }
            set { _showMetadataAndQueryDesigner = value; }
        }

        /// <summary>
        /// Column and row sorting use separate SortingDescription objects, each null when its key
        /// is absent.
        /// </summary>
        [JsonProperty("sortingColumnsOptions")]
        public SortingDescription SortingColumnsOptions { get; set; }


        [JsonProperty("sortingRowsOptions")]
        public SortingDescription SortingRowsOptions { get; set; }

        [JsonProperty("isVisibleExtensionPanel")]
        public bool IsVisibleExtensionPanel { get; set; }

        [JsonProperty("headerText")]
        public string HeaderText { get; set; }

        [JsonProperty("footerText")]
        public string FooterText { get; set; }

        [JsonProperty("availableSlicers")]
        public List<AvailableSlicerDescription> AvailableSlicers { get; set; }
    }
}
