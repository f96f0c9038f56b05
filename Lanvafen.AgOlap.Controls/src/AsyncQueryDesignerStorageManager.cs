/*
 * Defers reads and writes of per-type settings until a QueryDesignerSettings object is available.
 * The manager hands out a new AsyncQueryDesignerStorage on each GetStorage call. Before
 * SetQueryDesignerSettings runs, each storage is parked in a list, and its SaveAsync and LoadAsync
 * calls are queued as closures. When the manager receives the settings, it injects them into every
 * parked storage through SetStorage, which drains that storage's queue in call order. Storages
 * created afterwards get the settings at once, so their operations run synchronously inside
 * SaveAsync or LoadAsync.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Interfaces;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Lets the manager inject settings without knowing T. SetStorage marks the storage as set even
    /// for null settings and then lets the subclass run whatever was queued.
    /// </summary>
    internal abstract class SyncableStorage
    {
        protected abstract void RunPendingOperations();
        
        public void SetStorage(QueryDesignerSettings storage)
        {
            Storage = storage;
            IsStorageSet = true;
            RunPendingOperations();
        }

        public QueryDesignerSettings Storage { get; private set; }

        public bool IsStorageSet { get; private set; }
    }

    internal class AsyncQueryDesignerStorage<T> : SyncableStorage,IUserSettingsStorage<T> where T : class
    {
        private class PendingOperation
        {
            private readonly Action<QueryDesignerSettings> _operation;

            public PendingOperation(Action<QueryDesignerSettings> operation)
            {
                _operation = operation;
            }

            public void Invoke(QueryDesignerSettings storage)
            {
                _operation(storage);
            }
        }

        /// <summary>
        /// Queue of operations waiting for settings, run first in, first out. Once settings are
        /// set, each newly added operation is drained immediately.
        /// </summary>
        private readonly List<PendingOperation> _pendingOperations = new List<PendingOperation>();

        protected override void RunPendingOperations()
        {
            if (!IsStorageSet)
                return;

            // Each operation is removed before it is invoked. An operation that queues another on
            // the same storage therefore has it appended and run by this same loop, not run twice.
            while (_pendingOperations.Count > 0)
            {
                var pendingOperation = _pendingOperations[0];
                _pendingOperations.RemoveAt(0);
                pendingOperation.Invoke(Storage);
            }
        }

        public UserSettingsStorageMode Mode { get { return UserSettingsStorageMode.Async; } }
        
        /// <summary>
        /// The synchronous members throw because Mode reports Async. Callers branching on Mode use
        /// SaveAsync or LoadAsync instead.
        /// </summary>
        public bool Save(T settings)
        {
            throw new NotSupportedException();
        }

        public bool Load(out T settings)
        {
            throw new NotSupportedException();
        }

        public void SaveAsync(T settings, Action<bool> onComplete = null, Action<Exception> onError = null)
        {
            var onCompleteInt = onComplete ?? (b => { });
            _pendingOperations.Add(new PendingOperation(q =>
            {
                // With null settings nothing is written, and onComplete receives false.
                if (q != null)
                    q.Save(settings);
                onCompleteInt(q != null);
            }));
            RunPendingOperations();
        }

        public void LoadAsync(Action<bool, T> onComplete, Action<Exception> onError = null)
        {
            _pendingOperations.Add(new PendingOperation(q =>
            {
                // The success flag is q != null, so it can be true while the loaded value is null.
                var settings = q.Return(ql => ql.Load<T>(), (T)null);
                onComplete(q != null, settings);
            }));
            RunPendingOperations();
        }
    }

    internal class AsyncQueryDesignerStorageManager:IUserSettingsStorageManager
    {
        private readonly string _id;
        private QueryDesignerSettings _storage;
        private bool _isStorageSet;
        private readonly List<SyncableStorage> _pendingStorages = new List<SyncableStorage>();

        public AsyncQueryDesignerStorageManager(string id)
        {
            _id = id;
        }

        public string Id
        {
            get { return _id; }
        }

        public void SetQueryDesignerSettings(QueryDesignerSettings settings)
        {
            _storage = settings;
            // Set to true even when settings is null, so storages created later (also from a
            // pending operation run below) are already set and run against null.
            _isStorageSet = true;
            // The list is snapshotted and cleared before the storages are set. A second call
            // therefore finds the list empty and does not update storages that already received
            // settings.
            var pendingStorages = _pendingStorages.ToArray();
            _pendingStorages.Clear();
            foreach (var pendingStorage in pendingStorages)
            {
                pendingStorage.SetStorage(_storage);
            }
        }

        public IUserSettingsStorage<T> GetStorage<T>() where T : class
        {
            var storage = new AsyncQueryDesignerStorage<T>();
            if (_isStorageSet)
            {
                //Storage уже загружен - проинжектить его в storage
                storage.SetStorage(_storage);
            }
            else
            {
                _pendingStorages.Add(storage);
            }
            return storage;
        }
    }
}
