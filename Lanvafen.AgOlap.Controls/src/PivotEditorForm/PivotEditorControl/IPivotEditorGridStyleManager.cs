/*
 * Supplies a style provider for each grid area and raises an event carrying the provider when it
 * changes.
 */
using System;
using Lanvafen.Olap.Core.Types;
using garsaNex.Core;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public interface IPivotEditorGridStyleManager
    {
        PivotEditorGridStyleProvider GetStyleProvider(AreaType area);

        event EventHandler<EventArgs<PivotEditorGridStyleProvider>> StyleProviderChanged;
    }
}
