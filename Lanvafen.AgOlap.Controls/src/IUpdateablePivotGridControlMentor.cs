using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Common;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls
{
	public interface IUpdateablePivotGridControlMentor
	{
		/// <summary>
		/// Refresh is a delegate property: it is read first, then invoked.
		/// </summary>
		Action Refresh { get; }
		/// <summary>
		/// Read-only, so implementers own the history manager.
		/// </summary>
		UIHistoryManager HistoryManager { get;  }
		/// <summary>
		/// Список вычисляемых элементов.
		/// </summary>
		List<CalcMemberInfo> CalculatedMembers { get; }
		/// <summary>
		/// Преобразователь запроса
		/// </summary>
        QueryTransform QueryTransform { get; set; }
		/// <summary>
		/// Обновление фильтров. Этот метод вызывается в точках, когда мы не знаем, нуэно запрашивать сервер для обновления
		/// активных фильтров или нет.
		/// </summary>
		void RefreshActiveFilters(Action onComplete);
	}
}
