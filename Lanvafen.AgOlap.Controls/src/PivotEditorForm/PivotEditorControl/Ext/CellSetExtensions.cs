/*
 * Finds an unused integer key for a member dictionary by starting at its count and stepping up
 * past taken keys, so keys 0, 1, 3 yield 4.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext
{
    public static class CellSetExtensions
    {
        public static int GetNewId(this IDictionary<int, MemberData> members)
        {
            int id = members.Count;
            for (; members.ContainsKey(id); id++)
            {
            }

            return id;
        }
    }
}
