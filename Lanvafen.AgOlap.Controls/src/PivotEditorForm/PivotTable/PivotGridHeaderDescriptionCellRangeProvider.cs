/*
 * Lays out the header-description cells of one axis: a cell for each visible hierarchy, followed
 * by cells for that hierarchy's visible custom properties. Cells go in one row when horizontal and
 * one column when vertical. Init clears and rebuilds the cell list, then resizes the table
 * definition and counts to match. EnumerateCellRanges returns every cell whatever window is
 * requested. HeaderDescriptionCellRange is the shared base whose Header supplies each cell's text.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Controls;

	using Lanvafen.Olap.Core.Data;

	using garsaNex.Core.Monads;
	using garsaNex.UI.Panels.TablePanel;
	using garsaNex.Core.Extensions;

	public class PivotGridHeaderDescriptionCellRangeProvider : ICellRangeProvider
	{
		private readonly List<HeaderDescriptionCellRange> _cells = new List<HeaderDescriptionCellRange>();
		private readonly Orientation _orientation;
		private readonly TableDefinitionView _definition;

		public PivotGridHeaderDescriptionCellRangeProvider(Orientation orientation)
		{
			_orientation = orientation;
			_definition = new TableDefinitionView(0,	0, 60, 24, TableBorder.All);
		}

		public void Init(AxisData axisData, List<HierarchyCustomProperties> hierarchyCustomProps, List<HeaderDefinition> definitions, float columnWidth, float rowHeight)
		{
			var i = 0;

			// Custom properties are indexed by hierarchy unique name; ToDictionary throws if two
			// entries share a name.
			var hierarchy2HierarchyCustomProps = hierarchyCustomProps.Return(
				hc => hc.ToDictionary(h => h.HierarchyUniqueName, h => h), new Dictionary<string, HierarchyCustomProperties>());

			definitions = definitions ?? new List<HeaderDefinition>();

			// Hiding works by name. A definition's Name is compared with both hierarchy captions
			// and custom property names, so one hidden name can hide either kind of cell.
			var notVisibleDefinitions = definitions
				.Where(d => !d.IsVisible)
				.Select(d => d.Name)
				.ToList();

			_cells.Clear();
			
			var isColumns = _orientation == Orientation.Horizontal;

			foreach (HierarchyDescription hierarchyDescription in axisData.Hierarchies)
			{
				// A hidden hierarchy gets no cell, but its custom properties are still considered
				// below.
				if (!notVisibleDefinitions.Contains(hierarchyDescription.Caption))
				{
					_cells.Add(new HierarchyHeaderDescriptionCellRange(axisData, hierarchyDescription)
						           {
							           Column = isColumns ? i : 0,
							           Row = isColumns ? 0 : i,
							           ColumnSpan = 1,
							           RowSpan = 1 
						           });
					// i counts only the cells emitted, so positions stay contiguous. For example,
					// hidden hierarchy A with property P, then visible B, places P at 0 and B at
					// 1.
					i++;
				}

				var hierarchyCustomProp = hierarchy2HierarchyCustomProps.GetValueOrDefault(hierarchyDescription.UniqueName);

				if (hierarchyCustomProp == null)
				{
					continue;
				}

				foreach (var customProp in hierarchyCustomProp.CustomProperties)
				{
					if (!notVisibleDefinitions.Contains(customProp))
					{
						_cells.Add(new PropertyHeaderDescriptionCellRange(hierarchyDescription, customProp)
							           {
								           Column = isColumns ? i : 0,
								           Row = isColumns ? 0 : i,
								           ColumnSpan = 1,
								           RowSpan = 1
							           });
						i++;
					}	
				}
			}

			// The final i is the cell count, so three cells laid out horizontally give 3 columns
			// by 1 row.
			switch (_orientation)
			{
				case Orientation.Vertical:
					_definition.Resize(1, i, columnWidth, rowHeight);
					ColumnCount = 1;
					RowCount = i;
					break;

				case Orientation.Horizontal:
					_definition.Resize(i, 1, columnWidth, rowHeight);
					ColumnCount = i;
					RowCount = 1;
					break;

			}
		}
		
		public IEnumerable<CellRange> EnumerateCellRanges(int column, int row, int columnSpan, int rowSpan)
		{
			// The window arguments are ignored and all cells are returned.
			return _cells.AsEnumerable();
		}

		public int ColumnCount { get; private set; }

		public int RowCount { get; private set; }

		public TableDefinitionView Definition { get { return _definition; } }
	}

	public abstract class HeaderDescriptionCellRange : CellRange
	{
		public abstract string Header { get; }
	}
}
