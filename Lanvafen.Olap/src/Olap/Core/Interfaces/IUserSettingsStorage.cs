using System;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Keeps a user's settings of type T. Mode says which of the two ways of saving and loading the
    /// storage supports; Load and the load callback report false when there is nothing to load.
    /// </summary>
    public interface IUserSettingsStorage<T> where T : class
    {
        UserSettingsStorageMode Mode { get; }

        bool Save(T settings);

        bool Load(out T settings);

        void SaveAsync(T settings, Action<bool> onComplete = null, Action<Exception> onError = null);

        void LoadAsync(Action<bool, T> onComplete, Action<Exception> onError = null);
    }
}
