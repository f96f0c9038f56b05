using System.Linq;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// Lists a member's description fields and its member properties, one "name: value" row each.
    /// </summary>
    public class MemberPropertiesControl : UserControl
    {
        private readonly ListBox _list = new ListBox();

        public MemberPropertiesControl()
        {
            Content = _list;
        }

        public void Initialize(MemberInfo member)
        {
            // Clearing first makes each call replace the rows instead of appending to them.
            _list.Items.Clear();
            _list.Items.Add("Caption: " + member.Caption);
            _list.Items.Add("Unique name: " + member.UniqueName);
            _list.Items.Add("Level: " + member.LevelName);
            // ChildCount is shown as the member reports it.
            _list.Items.Add("Children: " + member.ChildCount);
            // Without a properties dictionary only the four fixed rows show. Otherwise the rows
            // are sorted by property name.
            if (member.PropertiesDictionary != null)
                foreach (var property in member.PropertiesDictionary.OrderBy(p => p.Key))
                    _list.Items.Add(property.Key + ": " + property.Value);
        }
    }
}
