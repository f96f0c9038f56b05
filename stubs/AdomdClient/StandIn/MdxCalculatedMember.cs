// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a calculated member of a query's WITH clause, a
// measure or a member of another hierarchy, whose value is an expression over other cells.
namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxCalculatedMember
    {
        public MdxExpression Name { get; set; }

        public MdxExpression Value { get; set; }

        /// <summary>Its FORMAT_STRING; null without one. Its other properties are passed over.</summary>
        public string FormatString { get; set; }
    }
}
