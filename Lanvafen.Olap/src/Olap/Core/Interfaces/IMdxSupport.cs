namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// An OLAP object that can be named in MDX (a hierarchy, level, measure, member, set or
    /// calculation).
    /// </summary>
    public interface IMdxSupport
    {
        string ToMdxString();
    }
}
