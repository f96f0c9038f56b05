using System.Collections.Generic;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using garsaNex.Core.Monads;
using garsaNex.Core.Extensions;

namespace Lanvafen.AgOlap.Controls
{
    //нужно кешировать объекты, чтобы не создавать их несколько в разных местах,
    //что может привести к неконсистентности состояния объекта 

    /// <summary>
    /// Менеджер кэширующих хранилищ.
    /// </summary>
    internal class CachingUserStorageManager : IUserSettingsStorageManager
    {
        private readonly IUserSettingsStorageManager _storageManager;
        private readonly Dictionary<object, object> _cachingStorages = new Dictionary<object, object>();

        public CachingUserStorageManager(IUserSettingsStorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        /// <summary>
        /// Wraps each underlying storage once, keyed by the storage object itself, so repeated
        /// requests share one cache and one state. A null storage gives null.
        /// </summary>
        public IUserSettingsStorage<T> GetStorage<T>() where T : class
        {
            var storage = _storageManager.GetStorage<T>();
            return Monads.Return(storage, s => (IUserSettingsStorage<T>) _cachingStorages.GetValueOrCreate(s, () => new CachingUserSettingsStorage<T>(s)), (IUserSettingsStorage<T>)null);
        }
    }
}
