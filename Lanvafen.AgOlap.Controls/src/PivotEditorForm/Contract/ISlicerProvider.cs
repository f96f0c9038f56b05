/*
 * Exposes the slicer as a collection of MDX slice items.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.PivotEditor;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    public interface ISlicerProvider
    {
        ICollection<MdxSliceItem> Slicer { get; }
    }
}
