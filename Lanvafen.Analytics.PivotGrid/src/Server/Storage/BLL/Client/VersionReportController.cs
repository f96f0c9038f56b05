/*
 * Brings stored report and page entries toward CurrentVersion 1.0, and UpdateReport and UpdatePage
 * apply the same rule. An entry with no version string has every PlacementLayoutModeDataViewer
 * element deleted from its content string. An entry with a version string is parsed and compared
 * with CurrentVersion.
 */
using System;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
    public class VersionReportController
    {
        public static readonly Version CurrentVersion = new Version(1,0);

        public static DescriptionStorageEntry UpdateReport(DescriptionStorageEntry entry)
        {
            // A null or empty version is the only case that changes the entry. A non-empty value
            // goes to Version.Parse, which throws on text such as "1" or "abc" that is not a valid
            // version.
            if (string.IsNullOrEmpty(entry.Version))
            {
                entry = ConvertTo10(entry);
            }
            else if (CurrentVersion != Version.Parse(entry.Version))
            {

            }
            return entry;
        }

        public static DescriptionStorageEntry UpdatePage(DescriptionStorageEntry entry)
        {
            if (string.IsNullOrEmpty(entry.Version))
            {
                entry = ConvertTo10(entry);
            }
            else if (CurrentVersion != Version.Parse(entry.Version))
            {
                
            }
            return entry;
        }

        /// <summary>
        /// Only rewrites Content and leaves entry.Version as it was. A later call therefore
        /// converts the same entry again, which removes nothing more because no such element
        /// remains.
        /// </summary>
        private static DescriptionStorageEntry ConvertTo10(DescriptionStorageEntry entry)
        {
            entry.Content = DeleteValuePlacementLayoutModeDataViewer(entry.Content);
            return entry;
        }

        // ReSharper disable once CognitiveComplexity
        private static string DeleteValuePlacementLayoutModeDataViewer(string xmlReport)
        {
            // Removes each element in turn, from start tag through end tag, until none is left.
            // For "<A><PlacementLayoutModeDataViewer>x</PlacementLayoutModeDataViewer></A>", the
            // start tag is at 3 and the end tag at 35. That removes 35 − 3 + 32 = 64 characters
            // and leaves "<A></A>".
            var result = xmlReport;

            while (true)
            {
                // ReSharper disable once StringIndexOfIsCultureSpecific.1
                var startPosStr = result.IndexOf("<PlacementLayoutModeDataViewer>", StringComparison.Ordinal);
                // The search matches only the exact start tag without attributes, so a
                // self-closing or attributed element is left in place.
                if (startPosStr == -1) break;
                // ReSharper disable once StringIndexOfIsCultureSpecific.1
                var endPosStr = result.IndexOf("</PlacementLayoutModeDataViewer>", startPosStr, StringComparison.Ordinal);

                // If a start tag has no later end tag, endPosStr is −1, the count becomes
                // negative, and String.Remove throws ArgumentOutOfRangeException.
                result = result.Remove(startPosStr, endPosStr - startPosStr + "</PlacementLayoutModeDataViewer>".Length);
            }
            return result;
        }
    }
}
