namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
	/// <summary>
	/// Интерфейс для управления каонтрородом.
	/// </summary>
	public interface IPivotGridControlMentor
	{
		/// <summary>
		/// Менеджер истории истории. Нужен для сохранения и восстановления состояния.
		/// </summary>
		UIHistoryManager HistoryManager { get; }
	}
}
