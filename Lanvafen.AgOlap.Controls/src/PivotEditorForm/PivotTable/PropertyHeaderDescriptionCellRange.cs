/*
 * Header cell range for one custom property of a hierarchy. The header text is the property name
 * itself, and the owning hierarchy description is kept alongside it.
 */
using Lanvafen.Olap.Core.Data;



namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	public class PropertyHeaderDescriptionCellRange : HeaderDescriptionCellRange
	{
		private readonly HierarchyDescription _hierarchyDescription;
		private readonly string _propertyName;

		public HierarchyDescription HierarchyDescription { get { return _hierarchyDescription; } }

		public PropertyHeaderDescriptionCellRange(HierarchyDescription hierarchyDescription, string propertyName)
		{
			_hierarchyDescription = hierarchyDescription;
			_propertyName = propertyName;
		}
		
		public override string Header
		{
			get { return _propertyName; }
		}
	}
}
