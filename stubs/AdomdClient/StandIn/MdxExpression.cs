// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a set expression of an MDX statement. It is one of:
// a name (a unique name, with .Members, .AllMembers or .Children after it or not); a {…} set of the items; or the
// cross join of the items, which (…) tuples, CrossJoin(…) and * give.
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxExpression
    {
        public MdxExpression(List<string> parts, string function)
        {
            Parts = parts;
            Function = function;
        }

        public MdxExpression(bool isSet, List<MdxExpression> items)
        {
            IsSet = isSet;
            Items = items;
        }

        /// <summary>The parts of a name, each bracketed as in a unique name ("[Date]", "&amp;[2023]"); null otherwise.</summary>
        public List<string> Parts { get; private set; }

        /// <summary>MEMBERS, ALLMEMBERS, CHILDREN or null.</summary>
        public string Function { get; private set; }

        public bool IsSet { get; private set; }

        public List<MdxExpression> Items { get; private set; }

        public string UniqueName
        {
            get { return string.Join(".", Parts); }
        }
    }
}
