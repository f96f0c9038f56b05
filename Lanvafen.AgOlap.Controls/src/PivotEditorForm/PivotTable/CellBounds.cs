/*
 * Bit flags for a cell's four edges, meant to be combined with bitwise or.
 */
using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    [Flags]
    public enum CellBounds
    {
        Left = 0x0001,
        Top = 0x0002,
        Right = 0x0004,
        Bottom = 0x0008,
    }
}
