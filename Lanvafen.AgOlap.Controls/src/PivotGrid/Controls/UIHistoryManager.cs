using System.Collections.Generic;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// The undo/redo history of a pivot grid's query transforms. A change records the transform it
    /// leaves; Undo gives the transform before the current one and Redo the one after, each taking
    /// the current one in exchange. A new change drops what Redo would have given.
    /// </summary>
    public class UIHistoryManager
    {
        private readonly Stack<QueryTransform> _undo = new Stack<QueryTransform>();
        private readonly Stack<QueryTransform> _redo = new Stack<QueryTransform>();

        public bool CanUndo
        {
            get { return _undo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redo.Count > 0; }
        }

        /// <summary>
        /// Records a change: previous is the transform in force before it.
        /// </summary>
        public void AddHistoryItem(QueryTransform previous)
        {
            _undo.Push(previous);
            _redo.Clear();
        }

        /// <summary>
        /// The transform before current; throws when CanUndo is false.
        /// </summary>
        public QueryTransform Undo(QueryTransform current)
        {
            QueryTransform previous = _undo.Pop();
            _redo.Push(current);
            return previous;
        }

        /// <summary>
        /// The transform that the last Undo left; throws when CanRedo is false.
        /// </summary>
        public QueryTransform Redo(QueryTransform current)
        {
            QueryTransform next = _redo.Pop();
            _undo.Push(current);
            return next;
        }
    }
}
