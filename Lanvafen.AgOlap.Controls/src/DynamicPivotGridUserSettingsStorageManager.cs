/*
 * Sits between the pivot grid's query designers and the real storage manager. It loads one
 * DynamicPivotGridSettings object, hands each AsyncQueryDesignerStorageManager the
 * QueryDesignerSettings entry for its id, and writes the whole object back whenever an entry
 * changes. Loading starts on the first CreateQueryDesignerStorageManager call; managers created
 * before it finishes wait in _storageManagers and are all served by OnCacheLoaded. Saving is
 * triggered by the cache's SettingsChanged event and first prunes the entries _shouldSave rejects.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Interfaces;
using garsaNex.Core.Monads;
using System.Linq;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Менеджер хранилища для <see cref="DynamicPivotGridControl"/>. 
    /// Является оберткой над <see cref="IUserSettingsStorageManager"/>, а так же управляет записью изменений настроек 
    /// <see cref="DynamicPivotGridControl"/> в хранилища по мере получения запросов от элементов, входящих в состав <see cref="DynamicPivotGridControl"/>.
    /// </summary>
    internal class DynamicPivotGridUserSettingsStorageManager : IUserSettingsStorageManager
    {
        private readonly IUserSettingsStorageManager _storageManager;
        
        //все созданные менеджеры
        private readonly List<AsyncQueryDesignerStorageManager> _storageManagers = new List<AsyncQueryDesignerStorageManager>();
        /// <summary>
        /// Null until the first load completes. After that it is never null, since a null load
        /// result is replaced by new defaults.
        /// </summary>
        private DynamicPivotGridSettings _dynamicPivotGridSettingsCache;
        
        /// <summary>
        /// Определяет, нужно ли сохранять настройки {<see cref="QueryDesignerSettings"/>} с указанным Id.
        /// </summary>
        private readonly Func<string, bool> _shouldSave;

        /// <summary>
        /// These flags allow only one load and one save in flight; a change that arrives while a
        /// save is running starts no second save.
        /// </summary>
        private bool _isLoading;
        private bool _isSaving;

        public DynamicPivotGridUserSettingsStorageManager(IUserSettingsStorageManager storageManager, Func<string, bool> shouldSave)
        {
            _storageManager = storageManager;
            _shouldSave = shouldSave;
        }

        public IUserSettingsStorage<T> GetStorage<T>() where T : class
        {
            return _storageManager.GetStorage<T>();
        }

        private void LoadSettingsCache()
        {
            if (_isLoading)
                return;
            _isLoading = true;

            var storage = _storageManager.GetStorage<DynamicPivotGridSettings>();
            if (storage == null)
                return;
            switch (storage.Mode)
            {
                case UserSettingsStorageMode.Sync:
                    DynamicPivotGridSettings settings;
                    storage.Load(out settings);
                    OnCacheLoaded(settings);
                    break;
                case UserSettingsStorageMode.Async:
                    // A failed asynchronous load still completes loading with null, so waiting
                    // managers receive default settings.
                    storage.LoadAsync((b, s) => OnCacheLoaded(s), e => OnCacheLoaded(null));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private void WriteSettingsCache()
        {
            if (_isSaving || _dynamicPivotGridSettingsCache == null)
                return;
            _isSaving = true;

            OnSaving();

            var storage = _storageManager.GetStorage<DynamicPivotGridSettings>();
            if (storage == null)
                return;
            switch (storage.Mode)
            {
                case UserSettingsStorageMode.Sync:
                    storage.Save(_dynamicPivotGridSettingsCache);
                    OnCacheSaved();
                    break;
                case UserSettingsStorageMode.Async:
                    // Both the completion and the error callback clear _isSaving, so a failed save
                    // does not block later ones.
                    storage.SaveAsync(_dynamicPivotGridSettingsCache, b => OnCacheSaved(), e => OnCacheSaved());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IUserSettingsStorageManager CreateQueryDesignerStorageManager(string id)
        {
            var queryDesignerStorage = new AsyncQueryDesignerStorageManager(id);
            _storageManagers.Add(queryDesignerStorage);
            // While a load is already running, this only adds the manager to the list.
            // LoadSettingsCache returns early, and OnCacheLoaded later syncs every listed manager.
            if (_dynamicPivotGridSettingsCache == null)
            {
                //настроек нет, настройки нужно загрузить
                LoadSettingsCache();
            }
            else
            {
                SyncStorage(queryDesignerStorage);
            }
            return queryDesignerStorage;
        }

        private void OnCacheSaved()
        {
            _isSaving = false;
        }

        private void OnCacheLoaded(DynamicPivotGridSettings settings)
        {
            _isLoading = false;

            //если настройки не загружены - по умолчанию создаем новые настройки
            _dynamicPivotGridSettingsCache = settings ?? new DynamicPivotGridSettings();
            _dynamicPivotGridSettingsCache.OnLoaded();

            // Entries are handed out before this object subscribes to SettingsChanged. Saves made
            // by queued operations during the sync therefore do not trigger a write.
            SyncStorages();
            _dynamicPivotGridSettingsCache.SettingsChanged += OnCacheSettingsChanged;
        }

        private void OnSaving()
        {
            //удаляем из настроек все ключи, которые сейчас не помечены как сохраняемые
            var wrongKeys = _dynamicPivotGridSettingsCache.QueryDesignerSettings
                .Select(q => q.Id)
                .Where(q => !_shouldSave(q))
                .ToList();
            // Removing an entry also unsubscribes from it. With entries a and b and _shouldSave(b)
            // false, only a is written, and later changes to b's settings object no longer trigger
            // saves.
            foreach (var wrongKey in wrongKeys)
            {
                _dynamicPivotGridSettingsCache.RemoveQueryDesignerSettings(wrongKey);
            }
        }

        private void SyncStorages()
        {
            //отдаем созданным менеджерам загруженные настройки
            foreach (var storageManager in _storageManagers)
            {
                SyncStorage(storageManager);
            }
        }

        private void SyncStorage(AsyncQueryDesignerStorageManager asyncManager)
        {
            // GetQueryDesignerSettingsOrCreate adds an entry for an id seen for the first time, so
            // every manager receives a settings object once the cache exists.
            asyncManager.SetQueryDesignerSettings(Monads.Return(_dynamicPivotGridSettingsCache, s => s.GetQueryDesignerSettingsOrCreate(asyncManager.Id), (QueryDesignerSettings)null));
        }

        private void OnCacheSettingsChanged(object sender, EventArgs e)
        {
            WriteSettingsCache();
        }
    }
}
