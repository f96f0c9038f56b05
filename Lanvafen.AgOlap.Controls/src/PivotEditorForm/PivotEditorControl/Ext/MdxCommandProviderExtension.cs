/*
 * Wraps the event-based select and update calls of an MDX command provider in tasks. Each method
 * creates a TaskCompletionSource, subscribes a handler to the matching completion event, then
 * starts the call with that source as the user state. The handler ignores completions whose
 * UserState is another object, so concurrent calls on one provider do not complete each other's
 * tasks. A matching completion faults or completes the task and then unsubscribes the handler.
 * Subscribing before starting the call means a completion raised during the call itself is still
 * caught.
 */
using System;
using System.Threading.Tasks;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.Args;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext
{
    public static class MdxCommandProviderExtension
    {
        public static Task<CellSetData> CreateSelectTask(this IMdxCommandProvider dataLoader, string query)
        {
            var taskCompletionSource = new TaskCompletionSource<CellSetData>();
            // The handler is declared as null first so the lambda can refer to itself when
            // unsubscribing.
            EventHandler<ExecuteQueryResultEventArgs> handler = null;
            handler = (sender, args) =>
                          {
                              // This is a reference comparison against this call's own completion
                              // source.
                              if (args.UserState != taskCompletionSource)
                                  return;
                              if (args.Error != null)
                                  taskCompletionSource.SetException(args.Error);
                              else if (args.HasError)
                              {
                                  taskCompletionSource.SetException(args.Error);
                              }
                              else
                              {
                                  taskCompletionSource.SetResult(args.CellSet);
                              }

                              dataLoader.ExecuteSelectCompleted -= handler;
                          };
            dataLoader.ExecuteSelectCompleted += handler;
            dataLoader.ExecuteSelect(query, taskCompletionSource);
            return taskCompletionSource.Task;
        }

        public static Task CreateUpdateTask(this IMdxCommandProvider dataLoader, string query)
        {
            // The bool result is not exposed, because the method returns the task as a plain Task.
            var taskCompletionSource = new TaskCompletionSource<bool>();
            EventHandler<MdxCommandResultEventArgs> handler = null;
            handler = (sender, args) =>
                          {
                              if (args.UserState != taskCompletionSource)
                                  return;
                              if (args.Error != null)
                                  taskCompletionSource.SetException(args.Error);
                              else if (args.HasError)
                              {
                                  taskCompletionSource.SetException(args.Error);
                              }
                              else
                              {
                                  taskCompletionSource.SetResult(true);
                              }

                              dataLoader.ExecuteUpdateCompleted -= handler;
                          };
            dataLoader.ExecuteUpdateCompleted += handler;
            dataLoader.ExecuteUpdate(query, taskCompletionSource);
            return taskCompletionSource.Task;
        }        
    }
}
