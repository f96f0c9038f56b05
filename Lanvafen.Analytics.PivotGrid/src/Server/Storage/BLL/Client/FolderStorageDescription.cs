/*
 * Describes a folder node of the stored item tree for JSON. GetStorageEntry turns it into a
 * DescriptionStorageFolder for storage. Icon, IconExpanded and Type are fixed get-only values, and
 * Children holds untyped dynamic items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
    /// <summary>
    /// Класс используется для описания элемента коллекции мегаотчета
    /// </summary>
    public class FolderStorageDescription:IStorageHolder
    {
        /// <summary>
        /// Also returned by Icon and Type, so both serialize as "folder".
        /// </summary>
        public const string TypeName = "folder";

        private List<dynamic> _children;

        [JsonProperty("items")]
        public List<dynamic> Children 
        { 
            // Creates the list on first read, so the getter never returns null. Assigning null
            // only makes the next read create a fresh empty list, and serialization then writes
            // "items" as an empty array.
            get
            {
                return _children ?? (_children = new List<dynamic>());
            }
            set
            {
                _children = value;
            }
        }


        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("icon")]
        public string Icon
        {
            // Get-only, so the value is written to JSON but an incoming "icon" value has nowhere
            // to be stored.
            get
            {
                return TypeName;
            }
        }

        [JsonProperty("iconExpanded")]
        public string IconExpanded
        {
            get
            {
                return "folderOpen";
            }
        }

        [JsonProperty("isOpen")]
        public bool IsOpen { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("parentId")]
        public string ParentId { get; set; }

        [JsonProperty("type")]
        public string Type
        {
            get { return TypeName; }
        }

        [JsonProperty("isPublic")]
        public bool IsPublic { get; set; }

        [JsonProperty("filterKey")]
        public string FilterKey { get; set; }

        [JsonProperty("index")]
        public string Index { get; set; }

		/// <summary>
		/// Copies only the identifying, display, order and visibility fields. Children, IsOpen and
		/// the fixed icon values are not carried into the storage folder.
		/// </summary>
		public DescriptionStorageItem GetStorageEntry()
		{
			return new DescriptionStorageFolder()
			{
				Id = this.Id,
				FilterKey = this.FilterKey,
				ParentId = this.ParentId,
				Caption = this.Caption,
				Index = this.Index,
                IsPublic = this.IsPublic
            };
		}
	}	

}
