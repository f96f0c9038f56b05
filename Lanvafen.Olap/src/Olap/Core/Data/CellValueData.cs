using System;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A cell's value, its formatted value and its cell properties.
    /// </summary>
    public class CellValueData
    {
        /// <summary>
        /// The formatted value of a cell whose value the server could not compute.
        /// </summary>
        public const string ERROR = "#Error";

        public static readonly CellValueData Empty = new CellValueData(null, string.Empty, new PropertyCollection());

        public CellValueData(object value, string displayValue, PropertyCollection properties)
        {
            Value = value;
            DisplayValue = displayValue;
            Properties = properties ?? new PropertyCollection();
        }

        public object Value { get; private set; }

        public string DisplayValue { get; private set; }

        public PropertyCollection Properties { get; private set; }

        public bool IsError
        {
            get { return DisplayValue == ERROR; }
        }

        /// <summary>
        /// When set, whether the cell may be written to, in place of its UPDATEABLE property.
        /// </summary>
        public bool? CanUpdateOverride { get; set; }

        /// <summary>
        /// True when CanUpdateOverride, or else the cell's UPDATEABLE property, allows writing to it.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                if (CanUpdateOverride.HasValue)
                    return CanUpdateOverride.Value;
                var updateable = GetPropertyValue("UPDATEABLE");
                return updateable != null && (Convert.ToInt64(updateable) & 1) == 1;
            }
        }

        public object GetPropertyValue(string name)
        {
            return Properties.GetPropertyValue(name);
        }
    }
}
