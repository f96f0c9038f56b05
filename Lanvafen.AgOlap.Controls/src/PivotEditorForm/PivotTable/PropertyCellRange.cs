namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	/// <summary>
	/// Представляет область ячейки свойства
	/// </summary>
	public class PropertyCellRange : HeaderCellRange
	{
		#region Fields

		/// <summary>
		/// Cell range for a property value. The display value is fixed at construction and has no
		/// setter.
		/// </summary>
		private readonly string _displayValue;

		#endregion

		#region .ctor

		public PropertyCellRange(string displayValue)
		{
			_displayValue = displayValue;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// 	Значение, отображаемое в ячейке
		/// </summary>
		public string DisplayValue
		{
			get { return _displayValue; }
		}

		#endregion
	}
}
