/*
 * Runs MDX selects, updates and transaction commands against one server session through a single
 * queue, with at most one command sent to the inner commander at a time. Update, Select, Save and
 * Cancel wrap commands around TaskCompletionSources and enqueue them in invocationChain.
 * ProceedNextCommand dequeues one command and sets commandRunning. The inner commander's
 * completion events return through HandleResult, which clears the flag and either completes the
 * command's task or rebuilds the queue through RestoreSession. RestoreSession runs when the
 * session id changes or the server returns certain error codes. It replays the unconfirmed update
 * entries inside a new transaction, then resends the interrupted command, then the rest of the
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Exceptions;
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
	internal class SessionCommandProvider
	{
		/// <summary>
		/// Compared with AdomdResponseException.ErrorCode. On a failed result it lets
		/// UpdateSessionId ask for a restore, and in CommitTranInternal it makes the commit return
		/// without an error.
		/// </summary>
		private const int CommitTransactionErrorCode = -1056178164;
		/// <summary>
		/// Either this code or the next one makes IsSessionBreakException report a broken session,
		/// which leads HandleResult to restore.
		/// </summary>
		private const int AdomdStructErrorCode       = -1056309094;
		private const int AdomdCommitBlockCode       = -1055064059;
		/// <summary>
		/// Stored in sessionId in place of a server id when an update's final result fails.
		/// UpdateImpl and SelectImpl check for it to restore before sending, and RestoreSession
		/// then queues a rollback first.
		/// </summary>
		private const string FailedSessionId         = "Failed";
		private readonly IMdxCommandProvider innerCommander;
		private readonly UpdateSource updateSource;
		/// <summary>
		/// Pending commands in send order; it is also the lock object that guards commandRunning
		/// and the queue's contents.
		/// </summary>
		private readonly Queue<SessionCommandBase> invocationChain = new Queue<SessionCommandBase>();
		private string sessionId;
		/// <summary>
		/// True from dequeue until the completion event; ProceedNextCommand sends nothing while it
		/// is set.
		/// </summary>
		private bool commandRunning;

		public SessionCommandProvider(IMdxCommandProvider innerCommander, UpdateSource updateSource)
		{
			this.innerCommander = innerCommander;
			this.updateSource = updateSource;
			// Both completion events go to HandleResult, which casts e.UserState back to the
			// InvokeCommandArgs passed to ExecuteSelect or ExecuteUpdate.
			this.innerCommander.ExecuteSelectCompleted += this.InnerExecuteSelectCompleted;
			this.innerCommander.ExecuteUpdateCompleted += this.InnerCommanderOnExecuteUpdateCompleted;
		}

		/// <summary>
		/// Returns true when the session must be restored. Examples: stored null, successful result
		/// with "A" stores "A" and returns false; stored "A", result "B" stores "B" and returns
		/// true; an error leaves the stored id unchanged.
		/// </summary>
		private bool UpdateSessionId(MdxCommandResultEventArgs e)
		{
			AdomdResponseException exception;
			if (e.HasError)
			{
				// Если запрос выдал ошибку, но при этом с сервера получен session-id,
				// то восстанавливаем сессию
				exception = UnwrapAdomdException(e.Error);
				// On error, a restore is requested only when the server reported a different
				// session id together with the commit error code.
				return this.sessionId != e.SessionId && exception != null && exception.ErrorCode == CommitTransactionErrorCode;
			}
			else if (this.sessionId == e.SessionId)
			{
				return false;
			}
			else
			{
				// если session-id выдан впервые - не будем восстанавливать сессию
				bool oldSessionIdIsEmpty = string.IsNullOrEmpty(this.sessionId);
				// An empty id from the server never overwrites the stored one, nor any id the Failed
				// marker, which RestoreSession reads.
				if (!string.IsNullOrEmpty(e.SessionId) && this.sessionId != FailedSessionId)
				{
					this.sessionId = e.SessionId;
				}
				// With "Failed" stored and a new id returned, the marker stays but the method
				// returns true, because the marker is not empty.
				return !oldSessionIdIsEmpty;
			}
		}

		private void InnerCommanderOnExecuteUpdateCompleted(object sender, MdxCommandResultEventArgs e)
		{
			this.HandleResult(e);
		}

		private static bool IsSessionBreakException(MdxCommandResultEventArgs e)
		{
			if (!e.HasError)
			{
				return false;
			}
			AdomdResponseException exception = UnwrapAdomdException(e.Error);
			return exception != null && (exception.ErrorCode == AdomdCommitBlockCode || exception.ErrorCode == AdomdStructErrorCode);
		}

		private bool ShouldRestoreSession(MdxCommandResultEventArgs e)
		{
			// UpdateSessionId runs first and may store the new id; when it returns true, the
			// error-code check is skipped.
			return UpdateSessionId(e) || IsSessionBreakException(e);
		}

		private void HandleResult(MdxCommandResultEventArgs e)
		{
			var commandArgs = (InvokeCommandArgs)e.UserState;
			lock (this.invocationChain)
			{
				// Cleared before NextAction runs, so that a GroupCommand's NextAction can set it
				// again for its next subcommand and keep ProceedNextCommand from starting another
				// queued command.
				this.commandRunning = false;
				// ShouldRestore is false for rollbacks and for commands with ExecuteOnSessionFail
				// off. This includes every command RestoreSession queues itself, so their results
				// go straight to NextAction and never start a second restore.
				if (commandArgs.ShouldRestore && ShouldRestoreSession(e))
				{
					// Восстанавливаем сессию с восстановлением последней команды (после чего отсюда придет извещение о 
					// результате восстановления сессии, а затем уже на основе этого известия произойдет обработка 
					// результата команды)
					this.RestoreSession(commandArgs.RestoreCommand, false);
				}
				else
				{
					// Вызываем реальный обработчик резульата команды
					commandArgs.NextAction(e);
				}
			}
			// Продолжаем выполнять команды
			this.ProceedNextCommand();
		}

		/// <summary>
		/// Rebuilds the queue in this order: an optional rollback, a begin and the replayed updates
		/// (or a begin alone when openTransaction is set), the interrupted command, then whatever
		/// was queued before. It sends nothing itself, so callers must call ProceedNextCommand
		/// afterwards.
		/// </summary>
		private void RestoreSession(SessionCommandBase lastCommand, bool openTransaction)
		{
			bool failed;
			List<SessionCommandBase> oldInvocationChain;
			lock (this.invocationChain)
			{
				failed = this.sessionId == FailedSessionId;
				/* Сначала очищаем запросы из очереди */
				this.sessionId = null;
				oldInvocationChain = new List<SessionCommandBase>(this.invocationChain);
				this.invocationChain.Clear();
				if (failed)
				{
					// Откатываем последнюю транзакцию в бою, т.к. декомит упал по-любому
					this.invocationChain.Enqueue(new SessionCommand(QueryType.RollbackTran) { ExecuteOnSessionFail = false });
				}
				// Извлекаем все записи, которые требуется накатить
				var entries = this.updateSource.RestoreSessionEntries.ToList();
				if (entries.Any())
				{
					// ... и накатываем ранее неподтвержденные update'ы
					this.invocationChain.Enqueue(new SessionCommand(QueryType.BeginTran) { ExecuteOnSessionFail = false });
					// Null completion source, so the replay group completes no task and its result
					// is not passed on.
					this.invocationChain.Enqueue(this.CreateUpdateCommand(entries, null, false));
				}
				else if (openTransaction)
				{
					// Восстанавливают только сессию (update'ов не было)
					this.invocationChain.Enqueue(new SessionCommand(QueryType.BeginTran) { ExecuteOnSessionFail = false });
				}
				// Последняя команда выполняется в обязательном порядке (даже, если бы update'ов не было)
				if (lastCommand.ExecuteOnSessionFail)
				{
					// Reset does nothing in both subclasses. A GroupCommand is resent whole,
					// because InvokeImpl builds a fresh queue from all its subcommands each time.
					lastCommand.Reset();
					this.invocationChain.Enqueue(lastCommand);
				}
				// Добавляем в цепочку вызовов старую цепочку вызовов
				foreach (SessionCommandBase item in oldInvocationChain)
				{
					this.invocationChain.Enqueue(item);
				}
			}
		}

		/// <summary>
		/// Splits the clauses into Update scripts of chunkSize each, wrapped in one GroupCommand.
		/// Example: a template of length 82 gives 5242880 / 82 = 63937, so 150000 clauses become
		/// scripts of 63937, 63937 and 22126 clauses. A null or empty template gives threshold 0,
		/// so all clauses go into one script.
		/// </summary>
		private SessionCommandBase CreateUpdateCommand(ICollection<UpdateClause> updateClauses, 
			TaskCompletionSource<MdxCommandResultEventArgs> innerTaskCompletionSource, bool executeOnSessionFail = true)
		{
			int templateThreshold =
				this.updateSource.TemplateUpdateScript != null
					? this.updateSource.TemplateUpdateScript.Length
					: 0;
			// Хэковая граница, в которую "естественным образом вписывается" размер json (из бд): 64000 * 82 ~ 5242880 (5.3MB)
			int chunkSize = Math.Min(templateThreshold > 0 ? 5242880 / templateThreshold : int.MaxValue,
				updateClauses.Count);
			int i = 0;
			var subCommands = new List<SessionCommandBase>();
			while (i < updateClauses.Count)
			{
				string updateScript =
					this.updateSource.GenerateTemplateUpdateScript(
						updateClauses.Skip(i).Take(chunkSize));
				subCommands.Add(new SessionCommand(updateScript, QueryType.Update));
				i += chunkSize;
			}
			return new GroupCommand(innerTaskCompletionSource, subCommands) { ExecuteOnSessionFail = executeOnSessionFail };
		}
		
		private void InnerExecuteSelectCompleted(object sender, ExecuteQueryResultEventArgs e)
		{
			HandleResult(e);
		}

		/// <summary>
		/// Passed to the inner commander as user state. ShouldRestore gates a restore,
		/// RestoreCommand is what a restore resends, and NextAction receives the result otherwise.
		/// </summary>
		private class InvokeCommandArgs
		{
			public bool ShouldRestore { get; set; }
			public SessionCommandBase RestoreCommand { get; set; }
			public Action<MdxCommandResultEventArgs> NextAction { get; set; }
		}

		/// <summary>
		/// Queues behind any running command; ProceedNextCommand sends it right away only if no
		/// command is running or waiting.
		/// </summary>
		private void Invoke(SessionCommandBase command)
		{
			lock (this.invocationChain)
			{
				this.invocationChain.Enqueue(command);
			}
			this.ProceedNextCommand();
		}

		private void ProceedNextCommand()
		{
			lock (this.invocationChain)
			{
				if (this.commandRunning || this.invocationChain.Count == 0)
				{
					return;
				}
				SessionCommandBase command = this.invocationChain.Dequeue();
				this.commandRunning = true;
				// Called while the lock is held, so the send to the inner commander happens under
				// the lock too.
				this.InvokeImpl(command);
			}
		}

		private void InvokeImpl(SessionCommandBase command)
		{
			if (command is SessionCommand)
			{
				var sessionCommand = (SessionCommand)command;
				var args = new InvokeCommandArgs
							   {
								   ShouldRestore = sessionCommand.QueryType != QueryType.RollbackTran && sessionCommand.ExecuteOnSessionFail,
								   NextAction = e =>
												{
													// Commands without a completion source, such as the
													// BeginTran from UpdateImpl, have their results and
													// errors discarded here.
													if (sessionCommand.TaskCompletionSource == null)
													{
														return;
													}
													if (e.HasError)
													{
														sessionCommand.TaskCompletionSource.SetException(e.Error);
													}
													else
													{
														sessionCommand.TaskCompletionSource.SetResult(e);
													}
												},
								   RestoreCommand = sessionCommand
							   };
				this.InvokeSessionCommand(sessionCommand, args);
			}
			else if (command is GroupCommand)
			{
				var groupCommand = (GroupCommand)command;
				// The cast relies on CreateUpdateCommand adding only SessionCommand instances.
				var commands = new Queue<SessionCommand>(groupCommand.Commands.Cast<SessionCommand>());
				// Declared first so the lambda can capture the variable and hand the same args to
				// every following subcommand.
				InvokeCommandArgs args = null;
				args = new InvokeCommandArgs
						   {
							   ShouldRestore = groupCommand.ExecuteOnSessionFail,
							   RestoreCommand = groupCommand,
							   NextAction = e =>
											{
												// The finished subcommand is still at the head,
												// because Peek left it there when it was sent.
												commands.Dequeue();
												// A subcommand error that does not cause a restore
												// still moves on to the next subcommand. The group's
												// task therefore gets only the last subcommand's
												// result.
												if (commands.Any())
												{
													this.commandRunning = true;
													this.InvokeSessionCommand(commands.Peek(), args);
												}
												else
												{
													if (groupCommand.TaskCompletionSource == null)
													{
														return;
													}
													if (e.HasError)
													{
														groupCommand.TaskCompletionSource.SetException(e.Error);
													}
													else
													{
														groupCommand.TaskCompletionSource.SetResult(e);
													}
												}
											}
						   };
				this.InvokeSessionCommand(commands.Peek(), args);
			}
		}
			
		private void InvokeSessionCommand(SessionCommand sessionCommand, InvokeCommandArgs commandArgs)
		{
			// Transaction commands go through ExecuteUpdate; only Select uses ExecuteSelect, whose
			// event carries a cell set.
			switch (sessionCommand.QueryType)
			{
				case QueryType.Update:
				case QueryType.BeginTran:
				case QueryType.RollbackTran:
				case QueryType.CommitTran:
					this.ExecuteUpdateImpl(sessionCommand, commandArgs);
					break;
				case QueryType.Select:
					this.ExecuteSelectImpl(sessionCommand, commandArgs);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void ExecuteSelectImpl(SessionCommand command, InvokeCommandArgs commandArgs)
		{
			this.innerCommander.ExecuteSelect(command.Query, commandArgs);
		}

		private void ExecuteUpdateImpl(SessionCommand command, InvokeCommandArgs commandArgs)
		{
			this.innerCommander.ExecuteUpdate(command.Query, commandArgs);
		}

		/// <summary>
		/// Accepts the exception directly or as the InnerException of an AggregateException. For an
		/// AggregateException this is its first inner exception, and a deeper wrapping yields null.
		/// </summary>
		private static AdomdResponseException UnwrapAdomdException(Exception exception)
		{
			var result = exception as AdomdResponseException;
			if (result != null)
			{
				return result;
			}
			var aggregateException = exception as AggregateException;
			return aggregateException != null ? aggregateException.InnerException as AdomdResponseException : null;
		}

		private enum QueryType
		{
			Update,
			Select,
			BeginTran,
			RollbackTran,
			CommitTran
		}

		private class SessionCommandBase
		{
			/// <summary>
			/// Defaults to true; only commands created by RestoreSession turn it off.
			/// </summary>
			private bool executeOnSessionFail = true;

			public bool ExecuteOnSessionFail
			{
				get { return this.executeOnSessionFail; }
				set { this.executeOnSessionFail = value; }
			}

			public TaskCompletionSource<MdxCommandResultEventArgs> TaskCompletionSource { get; protected set; }

			public virtual void Reset()
			{
			}
		}

		private class SessionCommand : SessionCommandBase
		{
			public SessionCommand(string query, QueryType queryType)
			{
				this.Query = query;
				this.QueryType = queryType;
			}

			public SessionCommand(TaskCompletionSource<MdxCommandResultEventArgs> taskCompletionSource, string query, QueryType queryType)
			{
				this.TaskCompletionSource = taskCompletionSource;
				this.Query = query;
				this.QueryType = queryType;
			}

			public SessionCommand(TaskCompletionSource<MdxCommandResultEventArgs> taskCompletionSource, QueryType queryType)
				: this(queryType)
			{
				this.TaskCompletionSource = taskCompletionSource;
			}

			/// <summary>
			/// Accepts only the three transaction types, because only they have a fixed query text
			/// here; any other type throws.
			/// </summary>
			public SessionCommand(QueryType queryType)
			{
				this.QueryType = queryType;
				switch (queryType)
				{
					case QueryType.BeginTran:
						this.Query = "begin tran";
						break;
					case QueryType.RollbackTran:
						this.Query = "rollback tran";
						break;
					case QueryType.CommitTran:
						this.Query = "commit tran";
						break;
					default:
						throw new ArgumentOutOfRangeException("queryType");
				}
			}

			public string Query { get; private set; }
			public QueryType QueryType { get; private set; }
		}

		private class GroupCommand : SessionCommandBase
		{
			public GroupCommand(TaskCompletionSource<MdxCommandResultEventArgs> taskCompletionSource, List<SessionCommandBase> commands)
			{
				this.Commands = commands;
				this.TaskCompletionSource = taskCompletionSource;
			}

			public List<SessionCommandBase> Commands { get; private set; }
		}

		/// <summary>
		/// The group completes the external source. The continuation maps that result onto the
		/// returned Task, and a failed final result marks the session Failed.
		/// </summary>
		private Task UpdateImpl(IEnumerable<UpdateClause> updateClauses)
		{
			var innerTaskCompletionSource = new TaskCompletionSource<bool>();
			var externalTaskCompletionSource = new TaskCompletionSource<MdxCommandResultEventArgs>();
			externalTaskCompletionSource.Task.ContinueWith(t =>
				{
					if (t.IsFaulted)
					{
						// Сессия будет признана failed, ибо восстановить ее не удается
						this.sessionId = FailedSessionId;
						innerTaskCompletionSource.SetException(t.Exception);
						return;
					}
					MdxCommandResultEventArgs result = t.Result;
					if (result.HasError)
					{
						// Сессия будет признана failed, ибо восстановить ее не удается
						this.sessionId = FailedSessionId;
						innerTaskCompletionSource.SetException(result.Error);
					}
					else
					{
						innerTaskCompletionSource.SetResult(true);
					}
				});
			var command = this.CreateUpdateCommand(updateClauses.ToList(), externalTaskCompletionSource, executeOnSessionFail: true);
			if (this.sessionId == FailedSessionId)
			{
				// With openTransaction true, the queue becomes rollback, begin (with any replayed
				// updates), then this update group, with no second BeginTran.
				this.RestoreSession(command, true);
				this.ProceedNextCommand();
			}
			else
			{
				lock (this.invocationChain)
				{
					// начинаем транзакцию
					this.invocationChain.Enqueue(new SessionCommand(QueryType.BeginTran));
					this.invocationChain.Enqueue(command);
					this.ProceedNextCommand();
				}
			}
			return innerTaskCompletionSource.Task;
		}

		/// <summary>
		/// Same two-source scheme as UpdateImpl, but a failure does not mark the session Failed.
		/// </summary>
		private Task<CellSetData> SelectImpl(string query)
		{
			var innerTaskCompletionSource = new TaskCompletionSource<CellSetData>();
			var externalTaskCompletionSource = new TaskCompletionSource<MdxCommandResultEventArgs>();
			externalTaskCompletionSource.Task.ContinueWith(t =>
			               {
							   if (t.IsFaulted)
				               {
					               innerTaskCompletionSource.SetException(t.Exception);
					               return;
				               }
				               MdxCommandResultEventArgs result = t.Result;
				               if (result.HasError)
				               {
					               innerTaskCompletionSource.SetException(result.Error);
				               }
				               else
				               {
					               // The cast holds because Select results come through the
					               // ExecuteSelectCompleted event.
					               var byNameResult = (ExecuteQueryResultEventArgs)result;
					               innerTaskCompletionSource.SetResult(byNameResult.CellSet);
				               }
			               });
			// Отсылаем запрос
			var command = new SessionCommand(externalTaskCompletionSource, query, QueryType.Select);
			if (this.sessionId == FailedSessionId)
			{
				// As UpdateImpl does: the failed transaction is rolled back before the select goes out.
				this.RestoreSession(command, false);
				this.ProceedNextCommand();
			}
			else
			{
				this.Invoke(command);
			}
			return innerTaskCompletionSource.Task;
		}

		private Task CommitTran()
		{
			// Отсылаем декомит
			var taskCompletionSource = new TaskCompletionSource<MdxCommandResultEventArgs>();
			// Goes through Invoke, so it runs only after everything already queued.
			this.Invoke(new SessionCommand(taskCompletionSource, QueryType.CommitTran));
			return taskCompletionSource.Task;
		}

		private Task RollbackTran()
		{
			// Отсылаем откат
			var taskCompletionSource = new TaskCompletionSource<MdxCommandResultEventArgs>();
			this.Invoke(new SessionCommand(taskCompletionSource, QueryType.RollbackTran));
			return taskCompletionSource.Task;
		}

		public Task Update()
		{
			return this.Update(this.updateSource.PendingEntries);
		}

		public Task Update(IEnumerable<UpdateClause> updateEntries)
		{
			return this.UpdateImpl(updateEntries);
		}

		public Task<CellSetData> Select(string query)
		{
			// Отсылаем запрос
			return this.SelectImpl(query);
		}

		public Task Save()
		{
			// Отсылаем декомит
			return Task.Factory.StartNew(this.CommitTranInternal);
		}

		public Task Cancel()
		{
			return this.RollbackTran();
		}

		private void CommitTranInternal()
		{
			try
			{
				while (true)
				{
					// Commits again for as long as updateSource still reports pending entries
					// after a commit.
					this.CommitTran().Wait();
					if (!this.updateSource.PendingEntries.Any())
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Wait wraps failures in an AggregateException, so the error code is read from the
				// unwrapped exception.
				AdomdResponseException exception = UnwrapAdomdException(e);
				if (exception != null && exception.ErrorCode == CommitTransactionErrorCode)
				{
					// рекурсивный commit - если данных не осталось - декомит передется автоматически через PivotSource
					return;
				}
				// Rethrows the ADOMD exception itself when one is found; otherwise it rethrows the
				// caught exception.
				throw UnwrapAdomdException(e) ?? e;
			}
		}
	}
}
