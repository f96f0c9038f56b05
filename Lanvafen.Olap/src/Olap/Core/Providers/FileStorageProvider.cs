using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Storage;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// Stores the OLAP service's objects (layouts, calculations and the like) as files: a user's
    /// under Users/&lt;user&gt;, shared (system) ones under System, both below the folder that the
    /// appSettings key "OlapStorageRootPath" names (by default App_Data/OlapStorage of the
    /// application). An object is a description file and a content file; the service names both.
    /// </summary>
    public class FileStorageProvider
    {
        private const string HiddenListFileName = "hidden.list";

        private readonly string _rootPath;

        public FileStorageProvider()
        {
            _rootPath = ConfigurationManager.AppSettings["OlapStorageRootPath"]
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "OlapStorage");
        }

        /// <summary>
        /// The file extension of the objects of one kind.
        /// </summary>
        public static string GetFilteExtension(StorageContentTypes contentType)
        {
            return contentType.ToString().ToLowerInvariant();
        }

        public void Save(string userName, string fileName, string content, bool isSystem)
        {
            // A save without content (a description re-sent to put it in a folder) keeps the stored one.
            if (!string.IsNullOrEmpty(content))
                File.WriteAllText(GetFilePath(userName, fileName, isSystem), content, Encoding.UTF8);
        }

        /// <summary>
        /// The content of the file, or null when there is none.
        /// </summary>
        public string Load(string userName, string fileName, bool isSystem)
        {
            var path = GetFilePath(userName, fileName, isSystem);
            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        /// <summary>
        /// The descriptions (files that fit the mask) of the user's objects and of the shared ones,
        /// but those that the user has hidden; CurrentUser is the user.
        /// </summary>
        public List<StorageFileDescription> GetList(string userName, string mask)
        {
            var hidden = ReadHidden(userName);
            return Directory.GetFiles(GetFolder(userName, false), mask)
                .Concat(Directory.GetFiles(GetFolder(userName, true), mask))
                .Where(path => !hidden.Contains(Path.GetFileName(path)))
                .Select(path => XmlSerializationUtility.XmlStr2Obj<StorageFileDescription>(File.ReadAllText(path, Encoding.UTF8)))
                .Where(description => description != null)
                .Select(description =>
                {
                    description.CurrentUser = userName;
                    return description;
                })
                .ToList();
        }

        public void Delete(string userName, string fileName)
        {
            File.Delete(GetFilePath(userName, fileName, false));
        }

        /// <summary>
        /// Deletes the user's objects that fit the mask (descriptions and their contents) and
        /// returns what the list then holds.
        /// </summary>
        public List<StorageFileDescription> Clear(string userName, string mask)
        {
            foreach (var description in GetList(userName, mask).Where(d => !d.Description.IsSystem))
            {
                Delete(userName, description.ContentFileName);
            }
            foreach (var path in Directory.GetFiles(GetFolder(userName, false), mask))
            {
                File.Delete(path);
            }
            return GetList(userName, mask);
        }

        /// <summary>
        /// The file leaves the user's list; it stays stored (a shared one for the other users).
        /// </summary>
        public void Hide(string userName, string fileName, bool isSystem)
        {
            var hidden = ReadHidden(userName);
            hidden.Add(fileName);
            File.WriteAllLines(Path.Combine(GetFolder(userName, false), HiddenListFileName), hidden);
        }

        /// <summary>
        /// Hides every shared object that fits the mask and returns what the list then holds.
        /// </summary>
        public List<StorageFileDescription> HideAll(string userName, string mask)
        {
            foreach (var path in Directory.GetFiles(GetFolder(userName, true), mask))
            {
                Hide(userName, Path.GetFileName(path), true);
            }
            return GetList(userName, mask);
        }

        /// <summary>
        /// Copies a content file into the user's folder (isSystem false) or the shared one (true).
        /// </summary>
        public void Move(string userName, string fileName, bool isSystem)
        {
            var target = GetFilePath(userName, fileName, isSystem);
            File.Copy(GetFilePath(userName, fileName, !isSystem), target, true);
        }

        /// <summary>
        /// Deletes a moved object's description and content from the folder it was moved out of.
        /// </summary>
        public void DeleteMovedFiles(string userName, string descriptionFileName, string contentFileName, bool isSystem)
        {
            File.Delete(GetFilePath(userName, descriptionFileName, !isSystem));
            File.Delete(GetFilePath(userName, contentFileName, !isSystem));
        }

        public void SaveFolderStructure(string userName, string content, StorageContentTypes contentType)
        {
            Save(userName, GetFolderStructureFileName(contentType), content, false);
        }

        public string LoadFolderStructure(string userName, StorageContentTypes contentType)
        {
            return Load(userName, GetFolderStructureFileName(contentType), false) ?? XmlSerializationUtility.Obj2XmlStr(new StorageFolderDescription());
        }

        /// <summary>
        /// Deletes the user's objects of that kind that lie in the folder (a StorageFolderDescription
        /// as XML) and takes the folder out of the user's folder structure.
        /// </summary>
        public void DeleteFolder(string userName, string folder, StorageContentTypes contentType)
        {
            var folderId = XmlSerializationUtility.XmlStr2Obj<StorageFolderDescription>(folder).Id;
            var mask = "*." + GetFilteExtension(contentType);
            // The mask takes the content files too, and one may be deleted before the loop reaches it.
            foreach (var path in Directory.GetFiles(GetFolder(userName, false), mask).Where(File.Exists))
            {
                var description = XmlSerializationUtility.XmlStr2Obj<StorageFileDescription>(File.ReadAllText(path, Encoding.UTF8));
                if (description != null && description.FolderId == folderId)
                {
                    Delete(userName, description.ContentFileName);
                    File.Delete(path);
                }
            }
            var root = XmlSerializationUtility.XmlStr2Obj<StorageFolderDescription>(LoadFolderStructure(userName, contentType));
            RemoveFolder(root, folderId);
            SaveFolderStructure(userName, XmlSerializationUtility.Obj2XmlStr(root), contentType);
        }

        /// <summary>
        /// The text of every log file (*.log) in the storage's Logs folder.
        /// </summary>
        public string GetAllLogs()
        {
            var logs = new StringBuilder();
            var folder = Path.Combine(_rootPath, "Logs");
            if (Directory.Exists(folder))
            {
                foreach (var path in Directory.GetFiles(folder, "*.log").OrderBy(p => p))
                {
                    logs.AppendLine(Path.GetFileName(path)).AppendLine(File.ReadAllText(path, Encoding.UTF8));
                }
            }
            return logs.ToString();
        }

        private static string GetFolderStructureFileName(StorageContentTypes contentType)
        {
            return "folders." + GetFilteExtension(contentType);
        }

        private static void RemoveFolder(StorageFolderDescription parent, string folderId)
        {
            foreach (var folder in parent.Folders.ToList())
            {
                if (folder.Id == folderId)
                    parent.Folders.Remove(folder);
                else
                    RemoveFolder(folder, folderId);
            }
        }

        private HashSet<string> ReadHidden(string userName)
        {
            var path = Path.Combine(GetFolder(userName, false), HiddenListFileName);
            return new HashSet<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
        }

        private string GetFilePath(string userName, string fileName, bool isSystem)
        {
            return Path.Combine(GetFolder(userName, isSystem), Path.GetFileName(fileName));
        }

        // A user name such as DOMAIN\user becomes one folder name.
        private string GetFolder(string userName, bool isSystem)
        {
            var folder = isSystem
                ? Path.Combine(_rootPath, "System")
                : Path.Combine(_rootPath, "Users", (userName ?? string.Empty).Replace('\\', '_').Replace('/', '_'));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
