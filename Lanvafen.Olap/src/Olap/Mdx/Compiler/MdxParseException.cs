using System;

namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// An MDX text that does not parse. The message names the line and column of the fault.
    /// </summary>
    public class MdxParseException : Exception
    {
        public MdxParseException(string message)
            : base(message)
        {
        }
    }
}
