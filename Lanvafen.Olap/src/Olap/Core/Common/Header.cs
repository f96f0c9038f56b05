namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A named value sent with a service answer (the write-back session of a connection, for one).
    /// </summary>
    public class Header
    {
        public Header()
        {
        }

        public Header(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
