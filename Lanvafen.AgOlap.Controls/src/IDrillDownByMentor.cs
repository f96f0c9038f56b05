/*
 * Internal contract that gives drill-down code the pivot grid, its updateable counterpart, the
 * filter, row, column and data area containers, and the query transform. Callers can add or remove
 * area items and refresh. They can also open a history change scope, which is returned as an
 * IDisposable to dispose when the change ends.
 */
using System;
using Lanvafen.AgOlap.Controls.PivotGrid;
using Lanvafen.AgOlap.Controls.MdxDesigner;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.AgOlap.Controls
{
	internal interface IDrillDownByMentor
	{
        PivotGrid.Controls.PivotGridControl PivotGrid { get; }
        UpdateablePivotGridControl UpdateablePivotGrid { get; }
		PivotAreaContainer FilterAreaContainer { get; }
        PivotAreaContainer RowAreaContainer { get; }
        PivotAreaContainer ColumnAreaContainer { get; }
		PivotAreaContainer DataAreaContainer { get; }
		bool CanDrillDownBy { get; }
		QueryTransform QueryTransform { get; set; }

        IDisposable EnterHistoryChange();
        void Refresh();

        void AddAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl);
        void RemoveAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl);
	}
}
