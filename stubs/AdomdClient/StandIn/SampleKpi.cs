// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a KPI of a cube, with the MDX of its value, goal,
// status and trend as the file gives them.
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleKpi
    {
        public SampleKpi(XElement element)
        {
            Name = (string)element.Attribute("Name");
            Value = (string)element.Attribute("Value");
            Goal = (string)element.Attribute("Goal");
            Status = (string)element.Attribute("Status");
            Trend = (string)element.Attribute("Trend");
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public string Goal { get; private set; }

        public string Status { get; private set; }

        public string Trend { get; private set; }
    }
}
