/*
 * Header cell range for one hierarchy on an axis. Its header text is the hierarchy caption, and it
 * keeps the hierarchy description and owning axis data for code handling the cell.
 */
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	public class HierarchyHeaderDescriptionCellRange : HeaderDescriptionCellRange
	{
		private readonly AxisData _axisData;
		private readonly HierarchyDescription _hierarchyDescription;

		public HierarchyHeaderDescriptionCellRange(AxisData axisData, HierarchyDescription hierarchyDescription)
		{
			_axisData = axisData;
			_hierarchyDescription = hierarchyDescription;
		}

		public HierarchyDescription HierarchyDescription { get { return _hierarchyDescription; } }

		public override string Header
		{
			get { return _hierarchyDescription.Caption; }
		}

		public AxisData AxisData { get { return _axisData; } }
	}
}
