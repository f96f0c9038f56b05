namespace Lanvafen.Olap.Mdx.Compiler
{
    internal enum MdxTokenKind
    {
        /// <summary>A bare word: a keyword, function, property or plain name.</summary>
        Identifier,
        /// <summary>A bracketed name, [Geo], or a key, &amp;[DE] (several keys in a row make one token).</summary>
        Name,
        Number,
        /// <summary>A "..." or '...' literal, quotes included.</summary>
        String,
        /// <summary>Punctuation or an operator: ( ) { } , . : ; * / + - = &lt;&gt; &lt; &lt;= &gt; &gt;=</summary>
        Symbol,
        End
    }
}
