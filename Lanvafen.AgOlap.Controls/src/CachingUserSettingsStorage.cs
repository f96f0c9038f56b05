/*
 * Wraps another IUserSettingsStorage and remembers the last settings saved or successfully loaded,
 * so later Load or LoadAsync calls answer from memory without reaching the wrapped storage. The
 * cache is filled before each save is delegated, so it holds the new value even if the wrapped
 * save reports failure.
 */
using System;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Кэширующий загрузчик/сохранитель, оперирующий типом {<see cref="T"/>}.
    /// </summary>
    internal class CachingUserSettingsStorage<T> : IUserSettingsStorage<T> where T : class
    {
        private readonly IUserSettingsStorage<T> _userSettingsStorage;
        private T _cachedSettings;
        /// <summary>
        /// Kept separate from _cachedSettings so that a cached null still counts as a cache hit.
        /// </summary>
        private bool _isCacheReady;

        public CachingUserSettingsStorage(IUserSettingsStorage<T> userSettingsStorage)
        {
            _userSettingsStorage = userSettingsStorage;
        }

        public UserSettingsStorageMode Mode { get { return _userSettingsStorage.Mode; } }

        public bool Save(T settings)
        {
            SetCache(settings);
            return _userSettingsStorage.Save(settings);
        }

        private void SetCache(T settings)
        {
            _cachedSettings = settings;
            _isCacheReady = true;
        }

        public bool Load(out T settings)
        {
            if (_isCacheReady)
            {
                settings = _cachedSettings;
                return true;
            }

            var result = _userSettingsStorage.Load(out settings);
            // A failed load leaves the cache empty, so the next Load asks the wrapped storage
            // again.
            if (!result)
                return false;

            SetCache(settings);
            return true;
        }

        public void SaveAsync(T settings, Action<bool> onComplete = null, Action<Exception> onError = null)
        {
            SetCache(settings);
            _userSettingsStorage.SaveAsync(settings, onComplete, onError);
        }

        public void LoadAsync(Action<bool, T> onComplete, Action<Exception> onError = null)
        {
            if (_isCacheReady)
            {
                onComplete(true, _cachedSettings);
                return;
            }

            // Only a successful asynchronous load fills the cache; onComplete gets the wrapped
            // result either way.
            _userSettingsStorage.LoadAsync((b, s) =>
            {
                if (b)
                    SetCache(s);
                onComplete(b, s);
            }, onError);
        }

    }
}
