namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A named property value of a member or a cell.
    /// </summary>
    public class PropertyData
    {
        public PropertyData()
        {
        }

        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
