/*
 * Runs MDX select queries through the session command provider on a background task and hands back
 * a task completed through a TaskCompletionSource, so callers get a Task instead of blocking. One
 * overload combines axis 0 of one query's result with axis 1 of another's. The other returns a
 * single chosen axis of one query. Query failures are logged through the log service and set as
 * the exception of the returned task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    /// <summary>
    /// Генератор оригинальной структуры данных
    /// </summary>
    internal class OriginalStructureGenerator
    {
        /// <summary>
        /// Both fields are read only inside the background delegates; the parameterless constructor
        /// leaves them null, so the generate methods need the two-argument constructor.
        /// </summary>
        private readonly SessionCommandProvider _mdxCommandProvider;

        private readonly ILogService _logService;

        #region Constructors

        public OriginalStructureGenerator()
        {
        }

        public OriginalStructureGenerator(SessionCommandProvider mdxCommandProvider, ILogService logService)
        {
            _mdxCommandProvider = mdxCommandProvider;
            _logService = logService;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Сгенерировав задачу на запрос оригинальной структуры
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<AxisData>> GenerateTaskBuildOriginalStructure(string queryGetColumns, string queryGetRows)
        {
            var taskSource = new TaskCompletionSource<System.Collections.Generic.IEnumerable<AxisData>>();
            Task.Factory.StartNew(delegate
            {
                try
                {
                    // The two selects run one after another, and Wait rethrows a failed select as
                    // an AggregateException, which the first catch handles.
                    var rowsTask = _mdxCommandProvider.Select(queryGetColumns);
                    rowsTask.Wait();
                    var columnsTask = _mdxCommandProvider.Select(queryGetRows);
                    columnsTask.Wait();

                    // Axis 0 comes from the result of queryGetColumns and axis 1 from the result
                    // of queryGetRows; if a result lacks that index, the read throws and the
                    // second catch handles it.
                    var axes = new[]
                               {
                                   rowsTask.Result.Axes[0],
                                   columnsTask.Result.Axes[1]
                               };

                    // Ordering by AxisNum means that if the first axis reports AxisNum 1 and the
                    // second reports 0, the result lists the second axis first.
                    taskSource.SetResult(axes.OrderBy(p => p.AxisNum));
                }
                catch (AggregateException aEx)
                {
                    // Only the inner exception is logged, but the whole AggregateException is set
                    // on the task, so callers awaiting it see the wrapper.
                    var exception = aEx.InnerException;
                    _logService.LogError(this, exception);
                    taskSource.SetException(aEx);
                }
                catch (Exception ex)
                {
                    _logService.LogError(this, ex);
                    taskSource.TrySetException(ex);
                }
            });

            return taskSource.Task;
        }

        /// <summary>
        /// Сгенерировав задачу на запрос оригинальной структуры для определенной оси
        /// </summary>
        public Task<AxisData> GenerateTaskBuildOriginalStructure(string setQuery, int axisNum)
        {
            var taskSource = new TaskCompletionSource<AxisData>();
            Task.Factory.StartNew(delegate
                                  {
                                      // Written inside the continuation and read after WaitAll, so
                                      // it stays null when the select faulted or the axis read
                                      // threw.
                                      AxisData axis = null;
                                      Task<CellSetData> getAxisTask = _mdxCommandProvider.Select(setQuery);
                                      var continueTask = getAxisTask.ContinueWith(resultAxis =>
                                                                                  {
                                                                                      // A faulted select completes the result task with
                                                                                      // the first inner exception, unwrapped, and skips
                                                                                      // the axis read.
                                                                                      if (resultAxis.IsFaulted && resultAxis.Exception != null)
                                                                                      {
                                                                                          var exception = resultAxis.Exception.InnerException;
                                                                                          taskSource.SetException(exception);
                                                                                          _logService.LogError(this, exception);
                                                                                          return;
                                                                                      }

                                                                                      try
                                                                                      {
                                                                                          // axisNum indexes the returned axes; a value outside
                                                                                          // their range, or a canceled select, throws here and
                                                                                          // the exception is passed to the result task.
                                                                                          axis = resultAxis.Result.Axes[axisNum];
                                                                                      }
                                                                                      catch (Exception ex)
                                                                                      {
                                                                                          taskSource.TrySetException(ex);
                                                                                          _logService.LogError(this, ex);
                                                                                      }
                                                                                  });
                                      var tasks = new[]
                                                  {
                                                      continueTask
                                                  };

                                      // Blocks the background thread until the continuation has
                                      // run, so axis is set before it is checked below.
                                      Task.WaitAll(tasks);

                                      // If the query fails or the axis found is null, an exception
                                      // is set instead of a result.
                                      if (axis != null)
                                      {
                                          taskSource.SetResult(axis);
                                      }
                                      else
                                      {
                                          // TrySetException keeps any exception the continuation
                                          // already set, so this message appears only when the
                                          // read succeeded but returned a null axis.
                                          taskSource.TrySetException(new InvalidOperationException("Axis " + axisNum + " was not returned."));
                                      }
                                  });

            return taskSource.Task;
        }

        #endregion
    }
}
