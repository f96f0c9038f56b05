/*
 * Turns flat storage listings from the server into the two-root tree the client shows, and turns
 * single stored entries into report or page descriptions with their XML content deserialized. The
 * two public tree builders give ConvertToTree a factory that maps each entry to a client
 * description, and a comparer for that kind of description. ConvertToTree splits the items by
 * IsPublic into a "Public" and a "User" root folder and passes each group to GetChildren.
 * GetChildren creates a folder object for every folder item, keyed by Id, then places each item
 * under its parent folder or at the top level, sorting as it goes. The single-entry converters
 * first pass the entry to VersionReportController and copy their fields from what it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using DescriptionStorageEntry = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server.DescriptionStorageEntry;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    public class ServerClientStorageConverter
    {

        /// <summary>
        /// Builds the report tree. The factory copies only listing fields, so Version and Content
        /// are not set on these descriptions; ConvertStorageEntryToReport is the path that fills
        /// them.
        /// </summary>
        public static List<FolderStorageDescription> ConvertStorageDescriptionsToReportsTree(
            IEnumerable<DescriptionStorageItem> serverItems)
        {
            return ConvertToTree(serverItems,
                                 storageEntry => new ReportStorageDescription
                                                         {
                                                             ParentId = storageEntry.ParentId,
                                                             Id = storageEntry.Id,
                                                             Caption = storageEntry.Caption,
                                                             UserName = storageEntry.UserName,
                                                             Description = storageEntry.Description,
                                                             IsPublic = storageEntry.IsPublic,
                                                             Index = storageEntry.Index
                                                         },
                                 new ReportsStorageSorter());

        }
        /// <summary>
        /// Builds the page tree with the same copied fields as the report tree. Content is left
        /// unset here.
        /// </summary>
        public static List<FolderStorageDescription> ConvertStorageDescriptionsToPagesTree(IEnumerable<DescriptionStorageItem> serverItems)
        {
            return ConvertToTree(serverItems,
                                 storageEntry => new PageStorageDescription
                                                         {
                                                             ParentId = storageEntry.ParentId,
                                                             Id = storageEntry.Id,
                                                             Caption = storageEntry.Caption,
                                                             UserName = storageEntry.UserName,
                                                             Description = storageEntry.Description,
                                                             IsPublic = storageEntry.IsPublic,
                                                             Index = storageEntry.Index
                                                         },
                                 new PagesStorageSorter());

        }

        /// <summary>
        /// Always returns exactly two open root folders, Public first and User second, even when a
        /// group is empty, in which case its Children is an empty list. The comparer must accept
        /// every object convertFunc returns and FolderStorageDescription, because both end up in
        /// the same lists that get sorted.
        /// </summary>
        protected static List<FolderStorageDescription> ConvertToTree(IEnumerable<DescriptionStorageItem> serverItems, Func<DescriptionStorageEntry, object> convertFunc, IComparer<object> comparer)
        {
            var publicDescriptionStorageItems = new List<DescriptionStorageItem>();
            var userDescriptionStorageItems = new List<DescriptionStorageItem>();

            // Each group is resolved on its own. A folder and everything under it must therefore
            // share the same IsPublic value. A child whose parent falls in the other group has no
            // entry in that group's dictionary, and the lookup throws KeyNotFoundException.
            foreach (var storageItem in serverItems)
            {
                if (storageItem.IsPublic)
                {
                    publicDescriptionStorageItems.Add(storageItem);
                }
                else
                {
                    userDescriptionStorageItems.Add(storageItem);
                }
            }

            var result = new List<FolderStorageDescription>
                             {
                                 new FolderStorageDescription()
                                     {
                                         Caption = "Public",
                                         IsOpen = true,
                                         IsPublic = true,
                                         Children = GetChildren(publicDescriptionStorageItems, convertFunc, comparer)
                                     },
                                 new FolderStorageDescription()
                                     {
                                         Caption = "User",
                                         IsOpen = true,
                                         IsPublic = false,
                                         Children = GetChildren(userDescriptionStorageItems, convertFunc, comparer)
                                     }
                             };
            return result;
        }

        private static List<object> GetChildren(IEnumerable<DescriptionStorageItem> elements, Func<DescriptionStorageEntry, object> convertFunc, IComparer<object> comparer)
        {
            // The input is copied to an array once, so the two passes below see the same items
            // even if the source is a lazy sequence.
            var serverItemsArray = elements.ToArray();
            var foldersEnum = serverItemsArray.OfType<DescriptionStorageFolder>();
            var folders = new Dictionary<string, FolderStorageDescription>();
            // Every folder object is created before any linking takes place. A child can then be
            // attached whether its parent comes earlier or later in the input. When two folders
            // share an Id, the later one replaces the earlier in the dictionary without an error.
            foreach (var folder in foldersEnum)
            {
                folders[folder.Id] = CreateFolder(folder);
            }
            var result = new List<object>();
            foreach (var item in serverItemsArray)
            {
                // A null or empty ParentId marks an item that sits directly under the group's root
                // folder.
                if (string.IsNullOrEmpty(item.ParentId))
                {
                    var storageEntry = item as DescriptionStorageEntry;
                    if (storageEntry != null)
                    {
                        result.Add(convertFunc(storageEntry));
                    }
                    else if (item is DescriptionStorageFolder)
                    {
                        // The dictionary instance is added here, so children attached to it later
                        // in the loop still appear in the returned tree.
                        result.Add(folders[item.Id]);
                    }
                    else
                    {
                        // Only entries and folders are supported. Any other item type stops the
                        // whole conversion with an exception.
                        throw new NotImplementedException();
                    }

                }
                else
                {
                    var storageEntry = item as DescriptionStorageEntry;
                    if (storageEntry != null)
                    {
                        // ParentId must be the Id of a folder in the same group. Otherwise the
                        // dictionary indexer throws KeyNotFoundException.
                        folders[item.ParentId].Children.Add(convertFunc(storageEntry));
                    }
                    else if (item is DescriptionStorageFolder)
                    {
                        folders[item.ParentId].Children.Add(folders[item.Id]);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    // The parent's children are re-sorted after every insertion, so a folder with
                    // n children is sorted n times. The final order is the same as sorting once at
                    // the end.
                    folders[item.ParentId].Children.Sort(comparer);
                }

            }
            // Top-level items are sorted once, after all of them have been collected.
            result.Sort(comparer);
            return result;
        }

        /// <summary>
        /// New folders start open with an empty Children list, which GetChildren fills as it links
        /// items to them.
        /// </summary>
        private static FolderStorageDescription CreateFolder(DescriptionStorageFolder storageFolder)
        {
            return new FolderStorageDescription()
                       {
                           Id = storageFolder.Id,
                           ParentId = storageFolder.ParentId,
                           Caption = storageFolder.Caption,
                           FilterKey = storageFolder.FilterKey,
                           Index = storageFolder.Index,
                           IsOpen = true,
                           IsPublic = storageFolder.IsPublic,
                           Children = new List<object>()
                       };
        }

        /// <summary>
        /// Folders always come before reports. Within the same kind, items with a non-empty Index
        /// come before those without, Index values are compared ordinally, and Caption breaks the
        /// tie when neither has an Index. For example, folder B with Index "2", folder A without an
        /// Index, and report C are ordered B, A, C.
        /// </summary>
        protected class ReportsStorageSorter : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                if (x is ReportStorageDescription && y is FolderStorageDescription)
                {
                    return 1;
                }

                if (y is ReportStorageDescription && x is FolderStorageDescription)
                {
                    return -1;
                }

                var reportDescription = x as ReportStorageDescription;
                if (reportDescription != null && y is ReportStorageDescription)
                {
                    var yReportDescription = (ReportStorageDescription)y;
                    // Only y has an Index, so x goes after it.
                    if (!string.IsNullOrEmpty(yReportDescription.Index) && string.IsNullOrEmpty(reportDescription.Index))
                    {
                        return 1;
                    }

                    if (string.IsNullOrEmpty(yReportDescription.Index) && !string.IsNullOrEmpty(reportDescription.Index))
                    {
                        return -1;
                    }

                    if (!string.IsNullOrEmpty(yReportDescription.Index) && !string.IsNullOrEmpty(reportDescription.Index))
                    {
                        // The comparison is ordinal, not numeric. Index "10" therefore sorts
                        // before "9" because the character '1' is less than '9'.
                        return string.CompareOrdinal(reportDescription.Index, yReportDescription.Index);
                    }

                    // Neither item has an Index, so Caption decides, again ordinally and
                    // case-sensitively: "Zeta" sorts before "alpha".
                    return string.CompareOrdinal(reportDescription.Caption, yReportDescription.Caption);

                }

                var folderDescription = x as FolderStorageDescription;
                if (folderDescription != null && y is FolderStorageDescription)
                {
                    var yFolderDescription = (FolderStorageDescription)y;

                    if (!string.IsNullOrEmpty(yFolderDescription.Index) && string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return 1;
                    }

                    if (string.IsNullOrEmpty(yFolderDescription.Index) && !string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return -1;
                    }

                    if (!string.IsNullOrEmpty(yFolderDescription.Index) && !string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return string.CompareOrdinal(folderDescription.Index, yFolderDescription.Index);
                    }

                    return string.CompareOrdinal(folderDescription.Caption, yFolderDescription.Caption);
                }

                // Any other pairing, such as a page description or null, throws. This comparer
                // only works for trees built by ConvertStorageDescriptionsToReportsTree.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Applies the same ordering rules as ReportsStorageSorter, with PageStorageDescription in
        /// place of ReportStorageDescription.
        /// </summary>
        protected class PagesStorageSorter : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                // A page paired with a folder always goes after the folder, whatever the Index
                // values are.
                if (x is PageStorageDescription && y is FolderStorageDescription)
                {
                    return 1;
                }

                if (y is PageStorageDescription && x is FolderStorageDescription)
                {
                    return -1;
                }

                var reportDescription = x as PageStorageDescription;
                if (reportDescription != null && y is PageStorageDescription)
                {
                    var yReportDescription = (PageStorageDescription)y;
                    if (!string.IsNullOrEmpty(yReportDescription.Index) && string.IsNullOrEmpty(reportDescription.Index))
                    {
                        return 1;
                    }

                    if (string.IsNullOrEmpty(yReportDescription.Index) && !string.IsNullOrEmpty(reportDescription.Index))
                    {
                        return -1;
                    }

                    if (!string.IsNullOrEmpty(yReportDescription.Index) && !string.IsNullOrEmpty(reportDescription.Index))
                    {
                        // Both items have an Index, so it is compared ordinally. "A1" sorts before
                        // "B" regardless of Caption.
                        return string.CompareOrdinal(reportDescription.Index, yReportDescription.Index);
                    }

                    return string.CompareOrdinal(reportDescription.Caption, yReportDescription.Caption);

                }

                var folderDescription = x as FolderStorageDescription;
                if (folderDescription != null && y is FolderStorageDescription)
                {
                    var yFolderDescription = (FolderStorageDescription)y;

                    if (!string.IsNullOrEmpty(yFolderDescription.Index) && string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return 1;
                    }

                    if (string.IsNullOrEmpty(yFolderDescription.Index) && !string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return -1;
                    }

                    if (!string.IsNullOrEmpty(yFolderDescription.Index) && !string.IsNullOrEmpty(folderDescription.Index))
                    {
                        return string.CompareOrdinal(folderDescription.Index, yFolderDescription.Index);
                    }

                    return string.CompareOrdinal(folderDescription.Caption, yFolderDescription.Caption);
                }

                // Report descriptions and any other types throw here. This comparer only works for
                // trees built by ConvertStorageDescriptionsToPagesTree.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Every field is copied from the entry that UpdateReport returns, not from the original
        /// entry. Content is an XML string deserialized into a Report, so malformed content fails
        /// in XmlStr2Obj.
        /// </summary>
        internal static ReportStorageDescription ConvertStorageEntryToReport(DescriptionStorageEntry entry)
        {
            var newEntry = VersionReportController.UpdateReport(entry);
            var newDescription = new ReportStorageDescription()
            {
                Id = newEntry.Id,
                ParentId = newEntry.ParentId,
                Caption = newEntry.Caption,
                Description = newEntry.Description,
                IsPublic = newEntry.IsPublic,
                Index = newEntry.Index,
                UserName = newEntry.UserName,
                Version = newEntry.Version,
                Content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Report>(newEntry.Content)
            };
            return newDescription;
        }

        /// <summary>
        /// Works like ConvertStorageEntryToReport but goes through UpdatePage and deserializes
        /// Content into a Page. It copies FilterKey and sets no Version.
        /// </summary>
        internal static PageStorageDescription ConvertStorageEntryToPage(DescriptionStorageEntry entry)
        {
            var newEntry = VersionReportController.UpdatePage(entry);
            var newDescription = new PageStorageDescription
            {
                Id = newEntry.Id,
                ParentId = newEntry.ParentId,
                Caption = newEntry.Caption,
                Description = newEntry.Description,
                Index = newEntry.Index,
                FilterKey = newEntry.FilterKey,
                IsPublic = newEntry.IsPublic,
                UserName = newEntry.UserName,
                Content = Lanvafen.Olap.Common.Utilities.Serialization.XmlSerializationUtility.XmlStr2Obj<Page>(newEntry.Content)
            };
            return newDescription;
        }
    }
}
