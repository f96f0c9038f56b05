/*
 * Defines the storage-side shapes of saved items: a shared base of identity, placement, ownership,
 * filter and version fields, a report entry that adds a description and content, and an empty
 * folder type.
 */
using System.Xml.Serialization;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server
{
	public abstract class DescriptionStorageItem
	{
		public string Id { get; set; }
		public string ParentId { get; set; }
		public string Caption { get; set; }
		public string UserName { get; set; }
		public bool IsPublic { get; set; }
		public string FilterKey { get; set; }
		public string Version { get; set; }
		public string Index { get; set; }
	}

	public class DescriptionStorageEntry : DescriptionStorageItem
	{
        public string Description { get; set; }

		/// <summary>
		/// XmlSerializer skips Content, so XML produced from an entry carries no content.
		/// </summary>
		[XmlIgnore]
		public string Content { get; set; }
	}

	public class DescriptionStorageFolder : DescriptionStorageItem
	{
	}
}
