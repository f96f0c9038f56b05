namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A key and its value in a form that XmlSerializer writes (it does not write dictionaries).
    /// </summary>
    public class KeyValuePairXML<TKey, TValue>
    {
        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }

    public static class KeyValuePairXML
    {
        public static KeyValuePairXML<TKey, TValue> Create<TKey, TValue>(TKey key, TValue value)
        {
            return new KeyValuePairXML<TKey, TValue> { Key = key, Value = value };
        }
    }
}
