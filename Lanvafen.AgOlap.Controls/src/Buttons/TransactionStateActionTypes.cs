/*
 * Names three transaction outcomes: commit, roll back, or take no action.
 */
namespace Lanvafen.AgOlap.Controls.Buttons
{
    public enum TransactionStateActionTypes
    {
        Commit,
        Rollback,
        None
    }
}
