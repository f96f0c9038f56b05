/*
 * Holds one QueryDesignerSettings entry per id and re-raises any entry's SettingsChanged as its
 * own, so a listener on this object hears about changes in every entry. Entries added through
 * GetQueryDesignerSettingsOrCreate and dropped through RemoveQueryDesignerSettings keep the event
 * subscriptions in step with the list. OnLoaded subscribes to entries the list already holds, for
 * an instance whose list was filled without Create.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Interfaces;
using System.Linq;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Настройки <see cref="DynamicPivotGridControl"/>
    /// </summary>
    [UserSettingsName("DynamicPivotSettings")]
    public class DynamicPivotGridSettings
    {
        public event EventHandler SettingsChanged;

        protected virtual void OnSettingsChanged()
        {
            var handler = SettingsChanged;
            if (handler != null)
            { 
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adding an entry raises no SettingsChanged by itself; only later changes inside the entry
        /// do.
        /// </summary>
        private QueryDesignerSettings Create(string id)
        {
            var newSettings = new QueryDesignerSettings{Id = id};

            newSettings.SettingsChanged += OnDesignerSettingsChanged;
            QueryDesignerSettings.Add(newSettings);
            return newSettings;
        }

        private void OnDesignerSettingsChanged(object sender, EventArgs eventArgs)
        {
            OnSettingsChanged();
        }

        public void RemoveQueryDesignerSettings(string id)
        {
            // Only the first entry with the id is removed and unsubscribed; an unknown id changes
            // nothing.
            var prevSettings = QueryDesignerSettings.FirstOrDefault(q => q.Id == id);
            if (prevSettings == null)
                return;
            prevSettings.SettingsChanged -= OnDesignerSettingsChanged;
            QueryDesignerSettings.Remove(prevSettings);
        }

        private void EnsureQueryDesignerSettings()
        {
            if (QueryDesignerSettings == null)
                QueryDesignerSettings = new List<QueryDesignerSettings>();
        }

        public QueryDesignerSettings GetQueryDesignerSettingsOrCreate(string id)
        {
            EnsureQueryDesignerSettings();
            return QueryDesignerSettings.FirstOrDefault(q => q.Id == id) ?? Create(id);
        }

        /// <summary>
        /// Each call adds one more handler to every entry. A second call on the same instance makes
        /// each entry change raise SettingsChanged twice.
        /// </summary>
        internal void UpdateEvents()
        {
            EnsureQueryDesignerSettings();
            foreach (var designerSetting in QueryDesignerSettings)
            {
                designerSetting.SettingsChanged += OnDesignerSettingsChanged;
            }
        }

        /// <summary>
        /// Настройки для {<see cref="QueryDesignerControl"/>}.
        /// </summary>
        public List<QueryDesignerSettings> QueryDesignerSettings{ get; set; }

        public void OnLoaded()
        {
            UpdateEvents();
        }
    }
}
