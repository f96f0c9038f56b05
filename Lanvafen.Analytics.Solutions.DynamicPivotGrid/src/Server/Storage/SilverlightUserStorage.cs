/*
 * Reads report descriptors stored as files under the application's App_Data\UserStorage tree and
 * exposes them as ReportDescription objects or as a folder tree. Public reports live in the System
 * directory, while private ones live in the subdirectories of the first other directory under
 * UserStorage, one subdirectory per user. Listing a folder reads its .dpl descriptor files,
 * deserializes each from XML into a StorageFileDescription and maps it to a ReportDescription
 * whose Id is the content file name. GetReport uses that Id to find which folder holds a report
 * before handing off to FindReport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Server;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage
{
    public partial class SilverlightUserStorage
    {

        public static string ReportsPathSystemDirectory
        {
            get
            {
                // ApplicationBase is joined to the relative path with no separator added, so it
                // must already end in a backslash for the path to be valid.
                return string.Format("{0}{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"App_Data\UserStorage\System");
            }
        }

        public static string[] ReportsPathUsersDirectories
        {
            get
            {
                var path = string.Format("{0}{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"App_Data\UserStorage");
                // Only the first directory whose path does not end in SYSTEM, compared
                // case-insensitively, is used; any further such directories are ignored.
                var userName = Directory.GetDirectories(path).FirstOrDefault(p => p.EndsWith("SYSTEM", StringComparison.OrdinalIgnoreCase) == false);
                // With no such directory the result is empty, so callers' loops over user folders
                // run zero times.
                if (userName == null) return new string[0];
                return Directory.GetDirectories(userName);
            }
        }

        #region Report

        public static ReportDescription GetReport(ReportDescription reportDescription, string connectionString)
        {
            // Public reports are looked up only in the System directory, with no file existence
            // check first.
            if (reportDescription.IsPublic)
            {
                var report = FindReport(ReportsPathSystemDirectory, reportDescription, connectionString);
                return report;
            }
            foreach (var folderReports in ReportsPathUsersDirectories)
            {
                // The Id holds the content file name, so finding that file in a user folder
                // identifies the owner; the first matching folder wins.
                var fileName = folderReports + "\\" + reportDescription.Id;
                if (File.Exists(fileName))
                {
                    var report = FindReport(folderReports, reportDescription, connectionString);
                    return report;
                }
            }
            // Reached when the report is private and no user folder contains its file.
            throw new NotImplementedException();
        }

        private static IEnumerable<ReportDescription> GetReportsFromFolder(string folder)
        {
            // Content files share the .dpl ending, so "r.dpl" is kept as a descriptor while
            // "r.content.dpl" is skipped.
            var paths = Directory.GetFiles(folder).Where(path => path.EndsWith(".content.dpl")==false && path.EndsWith(".dpl"));
            var fileDescriptions = new List<StorageFileDescription>();
            foreach (var path in paths)
            {
                using (var sr = new StreamReader(path))
                {
                    var content = sr.ReadToEnd();
                    var config = XmlSerializationUtility.XmlStr2Obj<StorageFileDescription>(content);

                    fileDescriptions.Add(config);
                }
            }

            return GetReports(fileDescriptions);
        }

        private static IEnumerable<ReportDescription> GetReports(IEnumerable<StorageFileDescription> fileDescriptions)
        {
            // Null descriptors are dropped before mapping, and ToList evaluates the projection
            // once.
            return fileDescriptions
                .Where(report => report != null)
                .Select(fileDescription => new ReportDescription
                    {
                        Id = fileDescription.ContentFileName,
                        Caption = fileDescription.Description.Name,
                        UserName = fileDescription.User,
                        IsPublic = fileDescription.Description.IsSystem,
                        Description = fileDescription.Description.Description
                    }
                ).ToList();
        }

        public static List<Folder> GetReports()
        {
            var systemReports = GetReportsFromFolder(ReportsPathSystemDirectory);
            var folderDescriptions = new List<Folder>
                {
                    new Folder
                        {
                            Caption = "System",
                            Children = new List<object>(systemReports),
                            IsOpen = true
                        }
                };
            // The Users folder is added to the result before it is filled; user folders are
            // appended to its Children afterwards.
            var userFolder = new Folder { Caption = "Users", IsOpen = true };
            folderDescriptions.Add(userFolder);
            foreach (var folderReports in ReportsPathUsersDirectories)
            {
                var index = folderReports.LastIndexOf("\\", StringComparison.Ordinal);
                var userName = folderReports.Substring(index + 1);
                var folder = new Folder
                    {
                        Caption = userName,
                        IsOpen = true,
                        Children = new List<object>(GetReportsFromFolder(folderReports))
                    };
                userFolder.Children.Add(folder);
            }
            return folderDescriptions;
        }

        #endregion
    }
}
