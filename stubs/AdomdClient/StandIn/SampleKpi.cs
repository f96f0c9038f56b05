// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a KPI of a cube. As a server does, it names a measure
// for its value, goal, status and trend: the measure that the part's MDX in the file names, else a hidden calculated
// measure "[Measures].[KPI part]" whose value is that MDX.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleKpi
    {
        public SampleKpi(XElement element, SampleHierarchy measures)
        {
            Name = (string)element.Attribute("Name");
            Calculations = new Dictionary<SampleMember, MdxExpression>();
            Value = Measure(element, "Value", measures);
            Goal = Measure(element, "Goal", measures);
            Status = Measure(element, "Status", measures);
            Trend = Measure(element, "Trend", measures);
        }

        public string Name { get; private set; }

        /// <summary>The unique names of the parts' measures; null for a part that the file leaves out.</summary>
        public string Value { get; private set; }

        public string Goal { get; private set; }

        public string Status { get; private set; }

        public string Trend { get; private set; }

        /// <summary>The hidden calculated measures, with the MDX of their values.</summary>
        public Dictionary<SampleMember, MdxExpression> Calculations { get; private set; }

        private string Measure(XElement element, string part, SampleHierarchy measures)
        {
            var mdx = (string)element.Attribute(part);
            if (mdx == null || measures.Members.Any(m => string.Equals(m.UniqueName, mdx, StringComparison.OrdinalIgnoreCase)))
                return mdx;
            var name = Name + " " + part;
            var measure = new SampleMember(measures.Levels[0], null, null, name, measures.UniqueName + "." + SampleHierarchy.Bracket(name));
            Calculations[measure] = MdxReader.ReadValue(mdx);
            return measure.UniqueName;
        }
    }
}
