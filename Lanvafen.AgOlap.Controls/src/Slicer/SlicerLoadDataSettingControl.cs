using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.Slicer
{
    /// <summary>
    /// Shows what a slicer loads with its members: the properties of the level, which its queries
    /// ask for as DIMENSION PROPERTIES.
    /// </summary>
    public class SlicerLoadDataSettingControl : UserControl
    {
        private readonly DataGrid _properties = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, HeadersVisibility = DataGridHeadersVisibility.Column };

        public SlicerLoadDataSettingControl()
        {
            _properties.Columns.Add(new DataGridTextColumn { Header = "Property", Binding = new Binding("Name"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            _properties.Columns.Add(new DataGridTextColumn { Header = "Caption", Binding = new Binding("Caption"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            Content = _properties;
        }

        public void Initialize(List<LevelPropertyInfo> properties)
        {
            _properties.ItemsSource = properties;
        }
    }
}
