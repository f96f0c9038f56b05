/*
 * Groups the column, row and cell style providers behind one service and merges their change
 * notifications into a single StyleProviderChanged event. Each non-null provider's StylesChanged
 * is re-raised with that provider as the event argument, so a subscriber can tell which area
 * changed. GetStyleProvider maps an area to its provider.
 */
using System;
using garsaNex.Core;
using Lanvafen.Olap.Core.Types;
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    class PivotEditorGridStyleManager : IPivotEditorGridStyleManager
    {
        /// <summary>
        /// Any of the three providers may be null; a null one gets no subscription, and
        /// GetStyleProvider then returns null for its area. The lambdas stay attached for the
        /// lifetime of the providers.
        /// </summary>
        public PivotEditorGridStyleManager(PivotEditorGridStyleProvider columnStyleProvider,
            PivotEditorGridStyleProvider rowStyleProvider, PivotEditorGridStyleProvider cellStyleProvider)
        {
            ColumnStyleProvider = columnStyleProvider;
            RowStyleProvider = rowStyleProvider;
            CellStyleProvider = cellStyleProvider;
            if (ColumnStyleProvider != null)
            {
                ColumnStyleProvider.StylesChanged += (sender, args) => OnStyleProviderChanged(new EventArgs<PivotEditorGridStyleProvider>(ColumnStyleProvider));
            }
            if (RowStyleProvider != null)
            {
                RowStyleProvider.StylesChanged += (sender, args) => OnStyleProviderChanged(new EventArgs<PivotEditorGridStyleProvider>(RowStyleProvider));
            }
            if (CellStyleProvider != null)
            {
                CellStyleProvider.StylesChanged += (sender, args) => OnStyleProviderChanged(new EventArgs<PivotEditorGridStyleProvider>(CellStyleProvider));
            }
        }

        public PivotEditorGridStyleProvider ColumnStyleProvider { get; private set; }

        public PivotEditorGridStyleProvider RowStyleProvider { get; private set; }

        public PivotEditorGridStyleProvider CellStyleProvider { get; private set; }

        public PivotEditorGridStyleProvider GetStyleProvider(AreaType area)
        {
            switch (area)
            {
                case AreaType.Row:
                    return RowStyleProvider;
                case AreaType.Column:
                    return ColumnStyleProvider;
                case AreaType.Cell:
                    return CellStyleProvider;
            }
            // Any area other than Row, Column or Cell ends here with ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException("area");
        }

        public event EventHandler<EventArgs<PivotEditorGridStyleProvider>> StyleProviderChanged;

        protected virtual void OnStyleProviderChanged(EventArgs<PivotEditorGridStyleProvider> e)
        {
            EventHandler<EventArgs<PivotEditorGridStyleProvider>> handler = StyleProviderChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

    }
}
