// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a hierarchy of a cube (a dimension's one hierarchy,
// or the measures), its levels and its members in hierarchical order.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleHierarchy
    {
        /// <summary>A dimension's hierarchy: an (All) level with the All member, then the levels of the file.</summary>
        public SampleHierarchy(XElement dimension, int index)
        {
            var element = dimension.Element("Hierarchy");
            Index = index;
            DimensionName = (string)dimension.Attribute("Name");
            Name = (string)element.Attribute("Name");
            UniqueName = Bracket(DimensionName) + "." + Bracket(Name);
            Members = new List<SampleMember>();

            Levels = new List<SampleLevel> { new SampleLevel(this, "(All)", 0, null) };
            foreach (var level in element.Elements("Level"))
                Levels.Add(new SampleLevel(this, (string)level.Attribute("Name"), Levels.Count, (string)level.Attribute("Properties")));

            DefaultMember = new SampleMember(Levels[0], null, null, (string)element.Attribute("AllCaption") ?? "All", UniqueName + ".[All]");
            Add(DefaultMember);
            AddChildren(DefaultMember, element);
        }

        /// <summary>The measures: one level, a member for each measure; the first is the default.</summary>
        public SampleHierarchy(IEnumerable<XElement> measures)
        {
            IsMeasures = true;
            DimensionName = "Measures";
            Name = "Measures";
            UniqueName = "[Measures]";
            Members = new List<SampleMember>();
            Levels = new List<SampleLevel> { new SampleLevel(this, "MeasuresLevel", 0, null) };
            foreach (var element in measures)
            {
                var name = (string)element.Attribute("Name");
                Add(new SampleMember(Levels[0], null, null, name, UniqueName + "." + Bracket(name))
                {
                    MeasureIndex = Members.Count,
                    Column = (string)element.Attribute("Column"),
                    FormatString = (string)element.Attribute("FormatString"),
                    IsInteger = (string)element.Attribute("DataType") == "Integer"
                });
            }
            DefaultMember = Members[0];
        }

        public int Index { get; private set; }

        public string DimensionName { get; private set; }

        public string Name { get; private set; }

        public string UniqueName { get; private set; }

        public bool IsMeasures { get; private set; }

        public List<SampleLevel> Levels { get; private set; }

        /// <summary>Each member before its children, children in the file's order.</summary>
        public List<SampleMember> Members { get; private set; }

        public SampleMember DefaultMember { get; private set; }

        public SampleLevel LeafLevel
        {
            get { return Levels.Last(); }
        }

        public static string Bracket(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        private void AddChildren(SampleMember parent, XElement element)
        {
            foreach (var child in element.Elements("Member"))
            {
                var level = Levels[parent.Level.Depth + 1];
                var key = (string)child.Attribute("Key");
                var member = new SampleMember(level, parent, key, (string)child.Attribute("Caption") ?? key,
                    level.UniqueName + ".&" + Bracket(key));
                foreach (var property in level.PropertyNames)
                    member.Properties[property] = (string)child.Attribute(property);
                Add(member);
                AddChildren(member, child);
            }
        }

        private void Add(SampleMember member)
        {
            Members.Add(member);
            member.Level.Members.Add(member);
            if (member.Parent != null)
                member.Parent.Children.Add(member);
        }
    }
}
