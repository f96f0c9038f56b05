// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: an expression of an MDX statement. It is one of:
// a name (a unique name, a level's or member's with .Hierarchy, or a hierarchy's with .Levels(n), with .Members,
// .AllMembers, .Children, .CurrentMember or .DefaultMember after it or not); a {…} set of the items; the cross join of
// the items, which (…) tuples, CrossJoin(…) and * give; a call of a set function (Hierarchize, DrillDownMember,
// Descendants, Order, Extract, Generate, Ascendants, StripCalculatedMembers, Iif, Subset, Head, Tail, Except, Union,
// Intersect, Filter, TopCount, TopPercent, TopSum, BottomCount, BottomPercent, BottomSum, ITEM for .Item(n), CHILDREN
// for .Children after a function or a call and : for a member range), of a value function (COUNT, Iif, Round,
// Aggregate, Rank, InStr, Left, Right, IsEmpty, PROPERTIES for .Properties(name), MEMBER_CAPTION) or of an operator
// (- + between sets; + - * /, comparisons, NOT, AND and OR between
// values) on the items; a number; or a string.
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

        /// <summary>A call: the function's name in upper case or the operator, and its arguments (null for one left out).</summary>
        public MdxExpression(string function, List<MdxExpression> arguments)
        {
            Function = function;
            Items = arguments;
        }

        public MdxExpression(double number)
        {
            Number = number;
        }

        public MdxExpression(string text)
        {
            Text = text;
        }

        /// <summary>The parts of a name, each bracketed as in a unique name ("[Date]", "&amp;[2023]"); null otherwise.</summary>
        public List<string> Parts { get; private set; }

        /// <summary>Of a name: MEMBERS, ALLMEMBERS, CHILDREN, CURRENTMEMBER, DEFAULTMEMBER or null. Of a call: its function or operator.</summary>
        public string Function { get; private set; }

        /// <summary>Of a hierarchy's name with .Levels(n) after it: n, the level's depth; null otherwise.</summary>
        public int? LevelNumber { get; set; }

        /// <summary>Of a level's or member's name with .Hierarchy after it: true, the name stands for the hierarchy.</summary>
        public bool OfHierarchy { get; set; }

        public bool IsSet { get; private set; }

        public List<MdxExpression> Items { get; private set; }

        public double? Number { get; private set; }

        /// <summary>Of a string: its text, without the quotes; null otherwise.</summary>
        public string Text { get; private set; }

        public bool IsCall
        {
            get { return Parts == null && Function != null; }
        }

        public string UniqueName
        {
            get { return string.Join(".", Parts); }
        }

        /// <summary>A keyword argument such as RECURSIVE or DESC, read as a name of one part: the word; null otherwise.</summary>
        public string Keyword
        {
            get { return Parts != null && Parts.Count == 1 && Function == null ? Parts[0].Trim('[', ']').ToUpperInvariant() : null; }
        }
    }
}
