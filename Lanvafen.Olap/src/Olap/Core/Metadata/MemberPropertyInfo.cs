namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A property that every member has (caption, name, unique name), by its caption and name.
    /// </summary>
    public class MemberPropertyInfo : InfoBase
    {
        public MemberPropertyInfo(string caption, string name)
        {
            Caption = caption;
            Name = name;
        }
    }
}
