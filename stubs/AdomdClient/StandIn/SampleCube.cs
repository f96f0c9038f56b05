// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a cube of SampleDatabase.xml, with its hierarchies
// (the measures first), named sets, KPIs and fact rows, and its objects by unique name (the KPIs' hidden measures too).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleCube
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public SampleCube(XElement element)
        {
            Name = (string)element.Attribute("Name");
            Caption = (string)element.Attribute("Caption") ?? Name;

            var measureGroup = element.Element("MeasureGroup");
            MeasureGroupName = (string)measureGroup.Attribute("Name");
            Hierarchies = new List<SampleHierarchy> { new SampleHierarchy(measureGroup.Elements("Measure")) };
            foreach (var dimension in element.Elements("Dimension"))
                Hierarchies.Add(new SampleHierarchy(dimension, Hierarchies.Count));

            foreach (var hierarchy in Hierarchies)
            {
                _objects[SampleHierarchy.Bracket(hierarchy.DimensionName)] = hierarchy;
                _objects[hierarchy.UniqueName] = hierarchy;
                foreach (var level in hierarchy.Levels)
                    _objects[level.UniqueName] = level;
                foreach (var member in hierarchy.Members)
                    _objects[member.UniqueName] = member;
            }
            NamedSets = element.Elements("NamedSet").Select(n => new SampleNamedSet((string)n.Attribute("Name"), (string)n.Attribute("Expression"))).ToList();
            foreach (var namedSet in NamedSets)
                _objects[SampleHierarchy.Bracket(namedSet.Name)] = namedSet;
            Kpis = element.Elements("Kpi").Select(k => new SampleKpi(k, Measures)).ToList();
            foreach (var measure in Kpis.SelectMany(k => k.Calculations.Keys))
                _objects[measure.UniqueName] = measure;

            Facts = measureGroup.Elements("Row").Select(r => SampleFact.Read(this, r)).ToList();
        }

        public string Name { get; private set; }

        public string Caption { get; private set; }

        public string MeasureGroupName { get; private set; }

        /// <summary>The measures are hierarchy 0; each dimension has one hierarchy.</summary>
        public List<SampleHierarchy> Hierarchies { get; private set; }

        public SampleHierarchy Measures
        {
            get { return Hierarchies[0]; }
        }

        public List<SampleFact> Facts { get; private set; }

        public List<SampleNamedSet> NamedSets { get; private set; }

        public List<SampleKpi> Kpis { get; private set; }

        /// <summary>
        /// The hierarchy, level, member or named set of that unique name (a dimension's name gives its hierarchy), or
        /// null.
        /// </summary>
        public object Find(string uniqueName)
        {
            object found;
            return _objects.TryGetValue(uniqueName, out found) ? found : null;
        }
    }
}
