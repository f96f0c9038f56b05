using System.Windows;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// A header of the pivot grid: one member of a position's tuple (a column's; a row's is a
    /// RowMemberControl). Its context menu, which the headers of the axis share, gets this control
    /// as its Tag before it opens.
    /// </summary>
    public class MemberControl : ContentControl
    {
        public MemberControl(MemberInfo member)
        {
            Member = member;
            Content = member.Caption;
            Margin = new Thickness(4, 2, 4, 2);
        }

        public MemberInfo Member { get; private set; }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (ContextMenu != null)
            {
                ContextMenu.Tag = this;
            }
            base.OnContextMenuOpening(e);
        }
    }
}
