namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Gives the storage of a user's settings of type T; null when it keeps no such settings.
    /// </summary>
    public interface IUserSettingsStorageManager
    {
        IUserSettingsStorage<T> GetStorage<T>() where T : class;
    }
}
