namespace Lanvafen.AgOlap.Controls
{
	/// <summary>
	/// Идентификатор ToolWindow.
	/// </summary>
	public enum ToolWindowId
	{
		/// <summary>
		/// Неопределенный идентификатор.
		/// </summary>
		Undefined,
		/// <summary>
		/// Идентификатор окна "Параметры PivotGrid".
		/// </summary>
		PivotGridOptions,
		/// <summary>
		/// Идентификатор окна "Параметры конструктора".
		/// </summary>
		DesignerSettings,
	}
}
