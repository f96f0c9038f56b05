/*
 * Data shapes for stored descriptions. A shared abstract base holds an id, a parent id, a caption,
 * a user name and a public flag. Entries add a description and content, and folders add nothing to
 * the base.
 */
#region using

using System.Xml.Serialization;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Client;

#endregion

// ReSharper disable once CheckNamespace

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Server
{
    public abstract class DescriptionStorageItem
    {
        public string Id { get; set; }

        public string ParentId { get; set; }

        public string Caption { get; set; }

        public string UserName { get; set; }

        public bool IsPublic { get; set; }
    }

    public class DescriptionStorageEntry : DescriptionStorageItem
    {
        public string Description { get; set; }
        
        /// <summary>
        /// XmlSerializer leaves Content out, so a read from XML leaves it null.
        /// </summary>
        [XmlIgnoreAttribute]
        public string Content { get; set; }
    }

    public class DescriptionStorageFolder : DescriptionStorageItem
    {
    }
}
