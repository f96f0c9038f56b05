// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a level of a hierarchy and its properties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleLevel
    {
        public SampleLevel(SampleHierarchy hierarchy, string name, int depth, string propertyNames)
        {
            Hierarchy = hierarchy;
            Name = name;
            Depth = depth;
            UniqueName = hierarchy.UniqueName + "." + SampleHierarchy.Bracket(name);
            PropertyNames = (propertyNames ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            Members = new List<SampleMember>();
        }

        public SampleHierarchy Hierarchy { get; private set; }

        public string Name { get; private set; }

        public string UniqueName { get; private set; }

        /// <summary>0 for the (All) level and the measures.</summary>
        public int Depth { get; private set; }

        public List<string> PropertyNames { get; private set; }

        public List<SampleMember> Members { get; private set; }
    }
}
