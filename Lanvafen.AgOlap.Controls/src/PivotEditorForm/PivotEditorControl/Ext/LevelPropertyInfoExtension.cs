/*
 * Tests whether a sequence of level properties holds one with the same parent level id and caption
 * as the given property, ignoring reference identity and all other fields.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext
{
    public static class LevelPropertyInfoExtension
    {

        public static bool Contains(this IEnumerable<LevelPropertyInfo> props, LevelPropertyInfo property)
        {
            return props.Any(p => p.ParentLevelId == property.ParentLevelId && p.Caption == property.Caption);
        }
    }
}
