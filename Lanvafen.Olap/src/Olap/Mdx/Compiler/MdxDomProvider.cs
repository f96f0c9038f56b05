using System;
using System.Text;

namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// Reads MDX text into the Mdx* object model and prints a model back as MDX.
    /// </summary>
    public class MdxDomProvider : IDisposable
    {
        public static MdxDomProvider CreateProvider()
        {
            return new MdxDomProvider();
        }

        /// <summary>
        /// Parses a SELECT statement (text starting with SELECT or WITH) into an
        /// MdxSelectStatement, or any other text into a single MdxExpression. Throws
        /// MdxParseException, naming the line and column, when the text is not valid MDX.
        /// </summary>
        public MdxObject ParseMdx(string mdx)
        {
            return MdxParser.Parse(mdx);
        }

        /// <summary>
        /// Appends the MDX text of a statement or an expression to the builder.
        /// </summary>
        public void GenerateMdxFromDom(MdxObject mdxObject, StringBuilder builder, MdxGeneratorOptions options)
        {
            MdxGenerator.Generate(mdxObject, builder);
        }

        public void Dispose()
        {
        }
    }
}
