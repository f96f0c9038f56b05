using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Interfaces;
using System.Xml.Serialization;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.Core.Monads;
using garsaNex.Core.Extensions;
using System.Linq;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Хранимые настройки для {<see cref="QueryDesignerControl"/>}. 
    /// </summary>
    [UserSettingsName("QueryDesignerSettings")]
    [XmlInclude(typeof(PivotGridLayoutSettings))]
    public class QueryDesignerSettings
    {
        public event EventHandler SettingsChanged;

        protected virtual void OnSettingsChanged()
        {
            var handler = SettingsChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Id для {<see cref="QueryDesignerSettings"/>}
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Хранилище настроек
        /// </summary>
        [XmlIgnore]
        private Dictionary<string, object> _storage;

        [XmlIgnore]
        private List<KeyValuePairXML<string, object>> _storageList;

        /// <summary>
        /// Merges entries left in StorageList by deserialization into the dictionary once, then
        /// drops the list. For a duplicate key, the last value wins.
        /// </summary>
        private void EnsureStorage()
        {
            if (_storage == null)
                _storage = new Dictionary<string, object>();
            if (_storageList == null)
                return;
            foreach (var keyValuePair in _storageList)
            {
                _storage[keyValuePair.Key] = keyValuePair.Value;
            }
            _storageList = null;
        }

        /// <summary>
        /// Загрузить настройки из хранилища. Значения в хранилище устанавливаются с помощью {<see cref="Save"/>}.
        /// </summary>
        public T Load<T>()
        {
            // Entries are keyed by the simple type name, so types sharing a Name in different
            // namespaces use the same slot. A missing key returns null cast to T.
            return (T)Storage.GetValueOrDefault(typeof(T).Name, null);
        }

        /// <summary>
        /// Сохранить настройки в хранилище.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settings">Объект для сохранения.</param>
        public void Save<T>(T settings)
        {
            // Raises SettingsChanged, which the owning DynamicPivotGridSettings forwards to
            // trigger a save.
            Storage[typeof(T).Name] = settings;
            OnSettingsChanged();
        }

        /// <summary>
        /// Overwrites matching keys without raising SettingsChanged. Keys absent from the source
        /// are kept.
        /// </summary>
        public void CopyFrom(QueryDesignerSettings queryDesignerSettings)
        {
            foreach (var keyValuePair in queryDesignerSettings.Storage)
            {
                Storage[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        [XmlIgnore]
        public Dictionary<string, object> Storage
        {
            get { 
                EnsureStorage();
                return _storage;
            }
            set { _storage = value; }
        }

        /// <summary>
        /// Вспомогательное хранилище. Наружу выставляется некая структура, а внутри - хранилище на основе {<see cref="Storage"/>}.
        /// </summary>
        [XmlElement]
        //используется, т.к. нельзя сериализовывать словарь
        public List<KeyValuePairXML<string, object>> StorageList
        {
            get
            {
                // Built lazily from Storage for serialization and then kept. The next read of
                // Storage merges it back and clears it.
                return _storageList ?? (_storageList = Storage.Return(s => s.Select(kv =>KeyValuePairXML.Create(kv.Key, kv.Value)).ToList(), (List<KeyValuePairXML<string, object>>)null));
            }
            set { _storageList = value; }
        }
    }
}
