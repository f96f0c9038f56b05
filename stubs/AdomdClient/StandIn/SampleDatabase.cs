// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: the databases of SampleDatabase.xml, an embedded
// resource of this assembly, read once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleDatabase
    {
        private static readonly Lazy<List<SampleDatabase>> All = new Lazy<List<SampleDatabase>>(Load);

        private SampleDatabase(XElement element)
        {
            Name = (string)element.Attribute("Name");
            Cubes = element.Elements("Cube").Select(c => new SampleCube(c)).ToList();
        }

        public string Name { get; private set; }

        public List<SampleCube> Cubes { get; private set; }

        /// <summary>An empty name gives the first database, as a server opens its default one; an unknown name null.</summary>
        public static SampleDatabase Find(string name)
        {
            return string.IsNullOrEmpty(name)
                ? All.Value.FirstOrDefault()
                : All.Value.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public SampleCube FindCube(string name)
        {
            return Cubes.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static List<SampleDatabase> Load()
        {
            using (var stream = typeof(SampleDatabase).Assembly.GetManifestResourceStream("SampleDatabase.xml"))
                return XDocument.Load(stream).Root.Elements("Database").Select(d => new SampleDatabase(d)).ToList();
        }
    }
}
