/*
 * Maps row and column indices to string IDs in both directions, using one dictionary per direction
 * for rows and for columns. Each Set call writes both directions. Reusing an index for a new ID
 * replaces the index's ID, but the old ID still maps to that index.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	using System.Collections.Generic;

	using garsaNex.Core.Extensions;

	public class TableDefinitionMap
	{
		#region Public methods

		public void SetRowID(int row, string ID)
		{
			// For example, SetRowID(3, "a") then SetRowID(3, "b") leaves GetRowID(3) as "b" while
			// GetRow("a") and GetRow("b") both give 3.
			ID2Row[ID] = row;
			Row2ID[row] = ID;
		}

		public string GetRowID(int row)
		{
			return Row2ID.GetValueOrDefault(row);
		}

		public int? GetColumn(string ID)
		{
			return ID2Column.GetValueOrDefault(ID);
		}

		public int? GetRow(string ID)
		{
			return ID2Row.GetValueOrDefault(ID);
		}

		public string GetColumnID(int column)
		{
			return Column2ID.GetValueOrDefault(column);
		}

		public void SetColumnID(int column, string ID)
		{
			ID2Column[ID] = column;
			Column2ID[column] = ID;
		}
	
		#endregion

		#region Fields

		/// <summary>
		/// Values are nullable so GetRow and GetColumn can return int? directly.
		/// </summary>
		private readonly Dictionary<string, int?> ID2Row = new Dictionary<string, int?>();
		private readonly Dictionary<string, int?> ID2Column = new Dictionary<string, int?>();
		private readonly Dictionary<int, string> Row2ID = new Dictionary<int, string>();
		private readonly Dictionary<int, string> Column2ID = new Dictionary<int, string>();

		#endregion
	}
}
