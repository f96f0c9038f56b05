/*
 * Checks UIHistoryManager: Undo takes the current transform and returns the previous one, Redo
 * walks forward again, and adding an item after an undo clears what could have been redone.
 */
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.Olap.Core.Common;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class UIHistoryManagerTests
    {
        [Fact]
        public void UndoAndRedo_StepThroughTheTransformsInOrder_AndANewChangeDropsTheRedo()
        {
            var history = new UIHistoryManager();
            QueryTransform t0 = new QueryTransform(), t1 = new QueryTransform(), t2 = new QueryTransform(), t3 = new QueryTransform();
            Assert.False(history.CanUndo);

            history.AddHistoryItem(t0);
            history.AddHistoryItem(t1);
            Assert.Same(t1, history.Undo(t2));
            Assert.Same(t0, history.Undo(t1));
            Assert.False(history.CanUndo);
            Assert.Same(t1, history.Redo(t0));
            Assert.Same(t2, history.Redo(t1));
            Assert.False(history.CanRedo);

            Assert.Same(t1, history.Undo(t2));
            // Adding t1 after the undo drops t2 from redo; the next Undo(t3) returns t1, and then
            // t0.
            history.AddHistoryItem(t1);
            Assert.False(history.CanRedo);
            Assert.Same(t1, history.Undo(t3));
            Assert.Same(t0, history.Undo(t1));
            Assert.False(history.CanUndo);
        }
    }
}
