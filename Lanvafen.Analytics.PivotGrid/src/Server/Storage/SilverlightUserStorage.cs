/*
 * Builds a two-level tree of report descriptions for the Silverlight client: a "System" folder
 * from App_Data\UserStorage\System, and a "Users" folder with one child per user directory.
 * Reports in a directory are found by reading its ".dpl" description files, deserialising each to
 * a StorageFileDescription and projecting the result to a ReportStorageDescription. Paths are
 * built by appending to the application base directory with backslash separators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage
{
    /// <summary>
    /// Класс SilverlightUserStorage предоставляет контроллерам Silverlight-компонента доступ 
    /// к хранилищу пользовательских отчетов для размещения этих отчетов в компоненте Silverlight
    /// </summary>
    public class SilverlightUserStorage
    {
        public static string ReportsPathSystemDirectory
        {
            // Plain concatenation works only because ApplicationBase ends with a directory
            // separator.
            get { return string.Format("{0}{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"App_Data\UserStorage\System"); }
        }

        public static string[] ReportsPathUsersDirectories
        {
            get
            {
                string rootPath = string.Format("{0}{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"App_Data\UserStorage");
                var directories = Directory.GetDirectories(rootPath);

                // The first directory under UserStorage whose path does not end in "SYSTEM", in
                // any case, is taken as the parent of all user directories, e.g.
                // "UserStorage\Users". When several qualify, only the first in enumeration order
                // is used.
                string usersFolder = directories.FirstOrDefault(p => !p.EndsWith(@"SYSTEM", StringComparison.OrdinalIgnoreCase));

                if (usersFolder == null)
                {
                    // With no such directory the tree gets an empty "Users" node rather than an
                    // error.
                    return new string[] {};
                }

                return Directory.GetDirectories(usersFolder);
            }
        }

        public static List<FolderStorageDescription> GetReports()
        {
            
            IEnumerable<ReportStorageDescription> cacheStorageCubeContentsSystem = GetReportsFromFolder(ReportsPathSystemDirectory);

            var root = new List<FolderStorageDescription>
                            {
                                new FolderStorageDescription {Caption = "System", Children = new List<object>(cacheStorageCubeContentsSystem), IsOpen = true}
                            };

            var storageUserRoot = new FolderStorageDescription { Caption = "Users", IsOpen = true };
            root.Add(storageUserRoot);

            // Взять все директории пользователей
            string[] userPaths = ReportsPathUsersDirectories;

            foreach (string userPath in userPaths)
            {
                int i = userPath.LastIndexOf("\\", StringComparison.Ordinal);
                string user = userPath.Substring(i + 1);

                var folder = new FolderStorageDescription { Caption = user, IsOpen = true, Children = new List<object>(GetReportsFromFolder(userPath)) };
                storageUserRoot.Children.Add(folder);
            }
            return root;
        }

        #region Private Members

        private static IEnumerable<ReportStorageDescription> GetReportsFromFolder(string folder)
        {
            // Keeps description files and drops content files, e.g. "r.dpl" is read and
            // "r.content.dpl" is skipped; both tests are case-sensitive.
            string[] pathDescriptions = Directory.GetFiles(folder).
                Where(path => !path.EndsWith(".content.dpl") && path.EndsWith(".dpl")).ToArray();

            var descriptions = new List<StorageFileDescription>();

            foreach (string description in pathDescriptions)
            {
                using (var streamReader = new StreamReader(description))
                {
                    string text = streamReader.ReadToEnd();
                    var storageFileDescription =
                        XmlSerializationUtility.XmlStr2Obj<StorageFileDescription>(text);
                    descriptions.Add(storageFileDescription);
                }
            }

            return GetReports(descriptions);
        }

        /// <summary>
        /// Files that deserialise to null are dropped. IsPublic is taken from Description.IsSystem,
        /// and ToList materialises the projection once.
        /// </summary>
        private static IEnumerable<ReportStorageDescription> GetReports(IEnumerable<StorageFileDescription> fileDescriptions)
        {
            return
                            fileDescriptions.Where(report => report != null).Select(
                                fileDescription => new ReportStorageDescription
                                {
                                    Caption = fileDescription.Description.Name,
                                    UserName = fileDescription.User,
                                    IsPublic = fileDescription.Description.IsSystem,
                                    Description = fileDescription.Description.Description,
                                }
                                ).
                                ToList();
        }

        #endregion
    }
}
