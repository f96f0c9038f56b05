using System.Collections.Generic;
using System.Text;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Mdx.Compiler;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A cell's tuple (the members of its positions, by hierarchy) in MDX.
    /// </summary>
    public static class TupleExtensions
    {
        /// <summary>
        /// The members as an MDX tuple, in the dictionary's order.
        /// </summary>
        public static MdxTupleExpression GetTupleExpression(this IDictionary<string, string> tuple)
        {
            var expression = new MdxTupleExpression();
            foreach (var member in tuple.Values)
                expression.Members.Add(new MdxObjectReferenceExpression(member, null, MdxObjectReferenceKind.Member));
            return expression;
        }

        /// <summary>
        /// The MDX text of the tuple, for example ([Product].[Products].&amp;[1], [Measures].[Sales]).
        /// </summary>
        public static string GetTupleString(this IDictionary<string, string> tuple)
        {
            using (var provider = MdxDomProvider.CreateProvider())
            {
                var builder = new StringBuilder();
                provider.GenerateMdxFromDom(tuple.GetTupleExpression(), builder, new MdxGeneratorOptions());
                return builder.ToString();
            }
        }
    }
}
