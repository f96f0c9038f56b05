namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// Whether a user settings storage answers at once (Save, Load) or later (SaveAsync, LoadAsync).
    /// </summary>
    public enum UserSettingsStorageMode
    {
        Sync,
        Async
    }
}
