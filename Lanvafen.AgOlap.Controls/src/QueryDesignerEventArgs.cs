/*
 * Event data that carries the QueryDesignerControl an event refers to, exposed as a readonly
 * public field.
 */
using System;

namespace Lanvafen.AgOlap.Controls
{
    public class QueryDesignerEventArgs : EventArgs
    {
        public readonly DynamicPivotGrid.QueryDesignerControl QueryDesigner;

        public QueryDesignerEventArgs(DynamicPivotGrid.QueryDesignerControl queryDesigner)
        {
            QueryDesigner = queryDesigner;
        }
    }
}
