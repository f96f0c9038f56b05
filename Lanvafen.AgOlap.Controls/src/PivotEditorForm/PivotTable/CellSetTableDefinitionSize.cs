/*
 * Stores row heights and column widths keyed by string ID, in two independent dictionaries.
 * Setting an ID again overwrites its value, and the ID collections list only IDs that were set for
 * that direction.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	using System.Collections.Generic;

	using Lanvafen.Olap.Core.Data;
	using Lanvafen.Olap.Core.Helpers;

	using garsaNex.Core.Extensions;
	using Lanvafen.Olap.Mdx;

	public class CellSetTableDefinitionSize
	{
		#region Fields

		private readonly Dictionary<string, float> ID2RowHeight = new Dictionary<string, float>();

		private readonly Dictionary<string, float> ID2ColumnWidth = new Dictionary<string, float>();

		#endregion

		#region Public methods

		public void SetRowHeight(string ID, float height)
		{
			// Indexer assignment adds or replaces, so repeated calls keep the last height.
			ID2RowHeight[ID] = height;
		}

		public void SetColumnWidth(string ID, float width)
		{
			ID2ColumnWidth[ID] = width;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Lists only the IDs passed to SetColumnWidth; row IDs appear here only if they were also
		/// given a width.
		/// </summary>
		public IEnumerable<string> ColumnIDCollection
		{
			get { return ID2ColumnWidth.Keys; }
		}

		public IEnumerable<string> RowIDCollection
		{
			get { return ID2RowHeight.Keys; }
		}

		public float GetRowHeight(string ID)
		{
			return ID2RowHeight.GetValueOrDefault(ID);
		}

		public float GetColumnWidth(string ID)
		{
			return ID2ColumnWidth.GetValueOrDefault(ID);
		}

		#endregion
	}
}
