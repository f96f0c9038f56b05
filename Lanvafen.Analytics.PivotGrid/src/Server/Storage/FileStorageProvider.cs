/*
 * Stores descriptions of folders and entries as XML files under a configured root, in a shared
 * "public" directory or in a directory named after the current user. Each item is written as
 * "<Id>.folder.description" or "<Id>.entry.description", and entries also get "<Id>.entry.content"
 * holding their raw content. GetPath picks the directory from IsPublic and the user name. Every
 * file path built from an Id goes through EnsureInFolder, which rejects paths that resolve outside
 * that directory. Delete moves files into a "deleted" subdirectory rather than removing them, and
 * file access and directory creation lock one per-instance object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage
{
    public class FileStorageProvider : ConfigurationSection, IStorageProvider
    {
        private const string NamePublicFolder = "public";
        private const string NameDeletedFolder = "deleted";
        private const string ExtDescriptionEntry = ".entry.description";
        private const string ExtDescriptionFolder = ".folder.description";
        private const string ExtContentEntry = ".entry.content";

        /// <summary>
        /// This lock serialises file work only among callers of this one instance, not across
        /// instances or processes.
        /// </summary>
        private readonly object _syncRoot = new Object();

        /// <summary>
        /// The raw attribute value is a virtual path; the getter turns it into a physical one.
        /// </summary>
        [ConfigurationProperty("rootPath", DefaultValue = null, IsRequired = true, IsKey = false)]
        public string RootPath
        {
            get
            {
                // Each read calls Server.MapPath, so it needs a live HttpContext, and creates the
                // directory if it is missing, e.g. "~/App_Data/Storage" maps under the site root
                // and is created on first use.
                var rootPath = (string)this["rootPath"];
                rootPath = HttpContext.Current.Server.MapPath(rootPath);
                CreateDictionary(rootPath);
                return rootPath;
            }
        }

        /// <summary>
        /// Prefers the authenticated request user's name; when that is empty it falls back to the
        /// name from WindowsIdentity.GetCurrent for the running thread.
        /// </summary>
        private static string CurrentUserName
        {
            get
            {
                string currentUserName = null;
                System.Security.Principal.IPrincipal user = HttpContext.Current.User;
                if (user != null && HttpContext.Current != null)
                {
                    currentUserName = user.Identity.Name;
                }
                if (!string.IsNullOrEmpty(currentUserName))
                {
                    return currentUserName;
                }

                System.Security.Principal.WindowsIdentity windowsIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
                currentUserName = windowsIdentity.Name;
                return currentUserName;
            }
        }

        /// <summary>
        /// Collects items from the public directory first, then from the current user's directory,
        /// and applies filterKey to the combined list at the end.
        /// </summary>
        public IEnumerable<DescriptionStorageItem> GetDescriptionItems(string filterKey)
        {
            string[] dirs = Directory.GetDirectories(RootPath);

            var items = new List<DescriptionStorageItem>();

            // The public directory is matched by name case-insensitively; SingleOrDefault throws
            // if two directories differ only in case, such as "public" and "Public".
            string rootDirPublic = dirs.SingleOrDefault(path => new DirectoryInfo(path).Name.ToLower() == NamePublicFolder.ToLower());
            if (!string.IsNullOrEmpty(rootDirPublic))
            {
                items.AddRange(GetItemsFromFolder(rootDirPublic));
            }

            if (string.IsNullOrEmpty(CurrentUserName))
            {
                return items;
            }

            string rootDirUser = Path.Combine(RootPath, CurrentUserName);
            if (Directory.Exists(rootDirUser))
            {
                items.AddRange(GetItemsFromFolder(rootDirUser));
            }
            return items.Where(p => p.FilterKey == filterKey);
        }

        /// <summary>
        /// Only the argument's runtime type, IsPublic and Id are used to locate the files; a newly
        /// deserialised object is returned, not the argument.
        /// </summary>
        public DescriptionStorageItem GetItem(DescriptionStorageItem descriptionEntry)
        {
            string pathDescriptionsRootDir = GetPath(descriptionEntry);
            // Example: a public entry with Id "42" reads "<root>\public//42.entry.description".
            string pathDescription = EnsureInFolder(pathDescriptionsRootDir,
                                                    string.Format("{0}//{1}{2}", pathDescriptionsRootDir, descriptionEntry.Id,
                                                                  descriptionEntry is DescriptionStorageFolder ? ExtDescriptionFolder : ExtDescriptionEntry));

            var folder = descriptionEntry as DescriptionStorageFolder;
            if (folder != null)
            {
                return XmlSerializationUtility.XmlStr2Obj<DescriptionStorageFolder>(ReadContent(pathDescription));
            }

            var entry = descriptionEntry as DescriptionStorageEntry;
            if (entry != null)
            {
                var item = XmlSerializationUtility.XmlStr2Obj<DescriptionStorageEntry>(ReadContent(pathDescription));
                string pathContent = EnsureInFolder(pathDescriptionsRootDir,
                                                    string.Format("{0}//{1}{2}", pathDescriptionsRootDir, descriptionEntry.Id,
                                                                  ExtContentEntry));
                // Content comes from the separate content file, so an entry needs both files
                // present or StreamReader throws.
                item.Content = ReadContent(pathContent);
                return item;
            }

            // Reached for any DescriptionStorageItem subtype other than folder or entry.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Soft delete: files are moved into "&lt;directory&gt;\deleted". File.Move throws when the
        /// destination exists, so deleting an Id already present there fails.
        /// </summary>
        public void Delete(DescriptionStorageItem item)
        {
            string pathDescriptionsRootDir = GetPath(item);
            string deletedFolder = Path.Combine(pathDescriptionsRootDir, NameDeletedFolder);
            CreateDictionary(deletedFolder);

            if (item is DescriptionStorageEntry)
            {
                // Here pathContent holds the .entry.description path and pathDescription the
                // .entry.content path. Each is moved to the name with the same suffix, so the two
                // files stay paired.
                string pathContent = EnsureInFolder(pathDescriptionsRootDir, string.Format("{0}/{1}{2}", pathDescriptionsRootDir, item.Id, ExtDescriptionEntry));
                string pathDescription = EnsureInFolder(pathDescriptionsRootDir, string.Format("{0}/{1}{2}", pathDescriptionsRootDir, item.Id, ExtContentEntry));

                string destPathContent = EnsureInFolder(deletedFolder, string.Format("{0}/{1}{2}", deletedFolder, item.Id, ExtDescriptionEntry));
                string destPathDescription = EnsureInFolder(deletedFolder, string.Format("{0}/{1}{2}", deletedFolder, item.Id, ExtContentEntry));

                // Both moves share one lock but are not atomic; if the second move throws, the
                // first file stays in the deleted folder.
                lock (_syncRoot)
                {
                    File.Move(pathContent, destPathContent);
                    File.Move(pathDescription, destPathDescription);
                }
            } else
            if (item is DescriptionStorageFolder)
            {
                string pathDescription = EnsureInFolder(pathDescriptionsRootDir, string.Format("{0}/{1}{2}", pathDescriptionsRootDir, item.Id, ExtDescriptionFolder));
                string destPathDescription = EnsureInFolder(deletedFolder, string.Format("{0}/{1}{2}", deletedFolder, item.Id, ExtDescriptionEntry));

                lock (_syncRoot)
                {
                    File.Move(pathDescription, destPathDescription);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// An empty or null Id is rejected. Entries write description and content, folders write
        /// only the description, and other subtypes are ignored without error. An existing Id is
        /// overwritten.
        /// </summary>
        public void Save(DescriptionStorageItem item)
        {
            if (string.IsNullOrEmpty(item.Id))
                throw new ArgumentException();

            var entry = item as DescriptionStorageEntry;
            if (entry != null)
            {
                SaveContent(entry);
            }
            else if (item is DescriptionStorageFolder)
            {
                SaveDescription(item);
            }
        }

        #region Private Members

        #region Storage

        private void CreateDictionary(string path)
        {
            lock (_syncRoot)
            {
                if (!Directory.Exists(path))
                {
                    // CreateDirectory also creates any missing parent directories.
                    Directory.CreateDirectory(path);
                }
            }
        }

        private void SaveContent(DescriptionStorageEntry item)
        {
            var path = GetPath(item);

            UpdateStorage(item, path, item.Content);
        }

        /// <summary>
        /// Public items go to "&lt;root&gt;\public" and private ones to "&lt;root&gt;\&lt;user
        /// name&gt;". A private item with no resolvable user name throws InvalidOperationException
        /// instead of landing in the root.
        /// </summary>
        private string GetPath(DescriptionStorageItem item)
        {
            string path;
            if (!item.IsPublic)
            {
                string currentUserName = CurrentUserName ?? string.Empty;

                if (string.IsNullOrEmpty(currentUserName))
                {
                    throw new InvalidOperationException();
                }
                path = Path.Combine(RootPath, currentUserName);
            }
            else
            {
                path = Path.Combine(RootPath, NamePublicFolder);
            }
            return path;
        }

        private void SaveDescription(DescriptionStorageItem item)
        {
            var path = GetPath(item);

            UpdateDescription(item, path);
        }

        /// <summary>
        /// Ensures the directory exists, serialises the whole item to XML, and picks the suffix
        /// from the runtime type; the folder test comes first.
        /// </summary>
        private void UpdateDescription(DescriptionStorageItem item, string rootPath)
        {
            CreateDictionary(rootPath);

            var resDescription = XmlSerializationUtility.Obj2XmlStr(item);

            string ext;
            if (item is DescriptionStorageFolder)
            {
                ext = ExtDescriptionFolder;
            }
            else
            {
                if (item is DescriptionStorageEntry)
                {
                    ext = ExtDescriptionEntry;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            // An Id such as "..\x" resolves to the parent of rootPath and fails EnsureInFolder
            // with ArgumentException.
            WriteContent(EnsureInFolder(rootPath, Path.Combine(rootPath, item.Id + ext)), resDescription);
        }

        /// <summary>
        /// The description is written before the content, so if the content write fails the new
        /// description stays on disk.
        /// </summary>
        private void UpdateStorage(DescriptionStorageEntry storageEntry, string rootPath, string content)
        {
            CreateDictionary(rootPath);
            UpdateDescription(storageEntry, rootPath);
            
            WriteContent(EnsureInFolder(rootPath, Path.Combine(rootPath, storageEntry.Id + ExtContentEntry)), content);
        }

        /// <summary>
        /// Both sides are normalised with GetFullPath, and the folder gets exactly one trailing
        /// separator so "&lt;root&gt;\public" does not accept "&lt;root&gt;\publicX\a". The
        /// comparison ignores case, and the path is returned unnormalised, as passed in.
        /// </summary>
        private static string EnsureInFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException();
            }
            return path;
        }

        private IEnumerable<DescriptionStorageItem> GetItemsFromFolder(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return Enumerable.Empty<DescriptionStorageItem>();
            }

            // Only the top level is scanned, so items moved into the "deleted" subdirectory and
            // ".entry.content" files never appear in listings.
            string[] files = Directory.GetFiles(directoryPath).Where(file => file.EndsWith(ExtDescriptionEntry) || file.EndsWith(ExtDescriptionFolder)).ToArray();
            var list = new List<DescriptionStorageItem>();

            foreach (string file in files)
            {
                if (file.EndsWith(ExtDescriptionEntry))
                {
                    var item = GetDescriptionStorageEntry(file);
                    list.Add(item);
                } else
                if (file.EndsWith(ExtDescriptionFolder))
                {
                    var item = GetDescriptionStorageFolder(file);
                    list.Add(item);
                }
            }
            return list;
        }

        private DescriptionStorageFolder GetDescriptionStorageFolder(string pathDescription)
        {
            return XmlSerializationUtility.XmlStr2Obj<DescriptionStorageFolder>(ReadContent(pathDescription));
        }

        private string ReadContent(string path)
        {
            string content;
            lock (_syncRoot)
            {
                // StreamReader reads the whole file, detecting the encoding from a byte order mark
                // when present.
                using (var sr = new StreamReader(path))
                {
                    content = sr.ReadToEnd();
                }
            }
            return content;
        }

        private void WriteContent(string path, string content)
        {
            lock (_syncRoot)
            {
                // StreamWriter(path) creates or truncates the file and writes UTF-8 without a byte
                // order mark.
                using (var sr = new StreamWriter(path))
                {
                    sr.Write(content);
                }
            }
        }

        private DescriptionStorageEntry GetDescriptionStorageEntry(string pathDescription)
        {
            return XmlSerializationUtility.XmlStr2Obj<DescriptionStorageEntry>(ReadContent(pathDescription));
        }
        #endregion

        #endregion
    }
}
