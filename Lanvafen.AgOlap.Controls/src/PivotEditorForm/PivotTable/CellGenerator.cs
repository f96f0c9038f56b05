using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using garsaNex.UI.Panels.TablePanel;
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	/// <summary>
	/// Produces the grid cell controls for a cell range; a concrete generator can keep cells in a
	/// pool tied to a panel and reuse them.
	/// </summary>
	public abstract class CellGenerator
	{
		/// <summary>
		/// Attached to each generated cell so per-cell generator data stays on the element it
		/// belongs to.
		/// </summary>
		public static readonly DependencyProperty GeneratorDataProperty = DependencyProperty.RegisterAttached(
			"GeneratorData",
			typeof(CellGeneratorData),
			typeof(CellGenerator),
			new PropertyMetadata(null));

		public static void SetGeneratorData(DependencyObject element, CellGeneratorData value)
		{
			element.SetValue(GeneratorDataProperty, value);
		}

		public static CellGeneratorData GetGeneratorData(DependencyObject element)
		{
			return (CellGeneratorData)element.GetValue(GeneratorDataProperty);
		}

		/// <summary>
		/// Only derived generators set this value.
		/// </summary>
		public int Generation { get;protected set; }

		/// <summary>
		///     Uses the context of this CellGenerator to generate the containers for the whole cell range.
		///     On start up, this also generates containers used for measuring of the cell sizes.
		/// </summary>
		public abstract IEnumerable<PivotGridCellRangeControl> GenerateCells(ICellRangeProvider cellRangeProvider, int column, int row, int columnSpan, int rowSpan);

		/// <summary>
		/// 	Uses the context of this CellGenerator to generate the containers for the whole cell range.
		/// 	On start up, this also generates containers used for measuring of the cell sizes.
		/// </summary>
		public IEnumerable<PivotGridCellRangeControl> GenerateCells(ICellRangeProvider cellRangeProvider, CellRange cellRange)
		{
			// Forwards the range fields in the order column, row, column span, row span, matching
			// the abstract overload.
			return this.GenerateCells(cellRangeProvider, cellRange.Column, cellRange.Row, cellRange.ColumnSpan, cellRange.RowSpan);
		}

		/// <summary>
		/// Generation state ends when the returned object is disposed, so wrap generation calls in
		/// a using block.
		/// </summary>
		public abstract IDisposable EnterGenerationState(bool reuseCells);
		public abstract void CreatePool(Panel panel);
		public abstract void DestroyPool();
	}
}
