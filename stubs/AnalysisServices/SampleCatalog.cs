// Part of the AMO stand-in: the databases and cubes of the stand-in OLAP server's SampleDatabase.xml (an embedded
// resource of this assembly too), and when each cube was last processed, for as long as the process runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    internal static class SampleCatalog
    {
        private static readonly Lazy<Dictionary<string, Dictionary<string, DateTime>>> Databases =
            new Lazy<Dictionary<string, Dictionary<string, DateTime>>>(Load);

        public static IEnumerable<string> DatabaseNames
        {
            get { return Databases.Value.Keys; }
        }

        public static IEnumerable<string> CubeNames(string database)
        {
            return Databases.Value[database].Keys;
        }

        public static DateTime GetLastProcessed(string database, string cube)
        {
            lock (Databases.Value)
                return Databases.Value[database][cube];
        }

        public static void SetLastProcessed(string database, string cube, DateTime time)
        {
            lock (Databases.Value)
                Databases.Value[database][cube] = time;
        }

        private static Dictionary<string, Dictionary<string, DateTime>> Load()
        {
            using (var stream = typeof(SampleCatalog).Assembly.GetManifestResourceStream("SampleDatabase.xml"))
                return XDocument.Load(stream).Root.Elements("Database").ToDictionary(
                    d => (string)d.Attribute("Name"),
                    d => d.Elements("Cube").ToDictionary(c => (string)c.Attribute("Name"), c => (DateTime)c.Attribute("LastProcessed"),
                        StringComparer.OrdinalIgnoreCase),
                    StringComparer.OrdinalIgnoreCase);
        }
    }
}
