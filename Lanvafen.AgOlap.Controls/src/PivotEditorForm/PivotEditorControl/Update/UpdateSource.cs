using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update
{
    // ReSharper disable LocalizableElement

    /// <summary>
    /// Хранит данные о всех обновлениях данных в фотовых таблицах.
    /// </summary>
    public class UpdateSource
    {
        private readonly IParamsProvider _paramsProvider;

        /// <summary>
        /// Raised after every cache change, including removals of tuples that were not cached.
        /// </summary>
        public event EventHandler Update;
        /// <summary>
        /// Кэш изменений текущих ячеек
        /// </summary>
        private readonly Dictionary<string, UpdateClause> _entries = new Dictionary<string, UpdateClause>();
        /// <summary>
        /// Кэш изменений контекста обновлений
        /// </summary>
        private readonly Dictionary<string, UpdateClause> _updateScriptsBetweenCommitOrRollback = new Dictionary<string, UpdateClause>();

        public UpdateSource(string cubeName, ISlicerProvider slicerProvider, IParamsProvider paramsProvider, string templateUpdateScript)
        {
            this.TemplateUpdateScript = templateUpdateScript;
            this.SlicerProvider = slicerProvider;
            this.CubeName = cubeName;
            this._paramsProvider = paramsProvider;
        }

        public Dictionary<String, UpdateClause> TupleUpdateEntry
        {
            get { return this._entries; }
        }

        private ISlicerProvider SlicerProvider
        {
            get;
            set;
        }

        private string CubeName
        {
            get;
            set;
        }

        /// <summary>
        /// Указывает, есть ли запросы на изменения в текущих ячейках
        /// </summary>
        public bool IsEmptyLocalUpdateSource
        {
            get
            {
                return !this._entries.Any();
            }
        }

        /// <summary>
        /// Указывает, есть ли запросы на изменения в текущих ячейках и в контексте обновлений
        /// </summary>
        public bool IsEmptyGlobalUpdateSource
        {
            get
            {
                return this.IsEmptyLocalUpdateSource && !this._updateScriptsBetweenCommitOrRollback.Any();
            }
        }

        /// <summary>
        /// Указывает, есть ли изменения в текущем контексте обновлений
        /// </summary>
        public bool HasUpdatesBetweenCommitOrRollback
        {
            get
            {
                return this._updateScriptsBetweenCommitOrRollback.Any();
            }
        }

        /// <summary>
        /// Скрипт обновления
        /// </summary>
        public String TemplateUpdateScript
        {
            get;
            private set;
        }

        /// <summary>
        /// Добавляет данные об обновлении в кэш текущих ячеек
        /// </summary>
        /// <param name="entry">Описание обновления</param>
        public void AddUpdateRequest(UpdateClause entry)
        {
            if (String.IsNullOrEmpty(this.CubeName))
            {
                throw new InvalidOperationException("CubeName");
            }

            // Keyed by tuple string, so editing the same cell again replaces the earlier request.
            this._entries[entry.TupleString] = entry;
            this.OnUpdate();
        }

        /// <summary>
        /// Удаляет данные об обновлении из кэша текущих ячеек
        /// </summary>
        /// <param name="cellData">Ячейка - обратная связь обновления</param>
        public void RemoveUpdateRequest(CellData cellData)
        {
            // Removal hits only if GetTupleString matches the TupleString the clause was stored
            // under. A missing key changes nothing, but Update still fires.
            this._entries.Remove(cellData.GetTupleString());
            OnUpdate();
        }

        /// <summary>
        /// Очищает кэш текущих ячеек с переносом всех обновлений в кэш контекста обновлений
        /// </summary>
        public void ClearAfterRecalculate()
        {
            // Moved entries overwrite context entries for the same tuple, so the context keeps the
            // latest value of each cell.
            foreach (var item in this._entries.Values)
            {
                this._updateScriptsBetweenCommitOrRollback[item.TupleString] = item;
            }
            this._entries.Clear();
            this.OnUpdate();
        }

        /// <summary>
        /// Добавляет данные об обновлениях в кэш контекста обновлений
        /// </summary>
        internal void AddUpdateClausesBetweenCommit(IEnumerable<UpdateClause> entries)
        {
            foreach (var entry in entries)
            {
                // Same keying rule: a later clause for a tuple replaces the earlier one.
                this._updateScriptsBetweenCommitOrRollback[entry.TupleString] = entry;
            }
            this.OnUpdate();
        }

        /// <summary>
        /// Очищает кэш текущих ячеек и кэш контекста обновлений
        /// </summary>
        public void ClearAfterCommitOrRollback()
        {
            // Update fires twice here, once inside ClearAfterRecalculate and once below.
            this.ClearAfterRecalculate();
            this._updateScriptsBetweenCommitOrRollback.Clear();
            this.OnUpdate();
        }

        /// <summary>
        /// Данные об обновлениях текущих ячеек
        /// </summary>
        public IEnumerable<UpdateClause> PendingEntries
        {
            get
            {
                // A live view of the cache. Changing the cache while this is being enumerated
                // throws InvalidOperationException.
                return this._entries.Values;
            }
        }

        /// <summary>
        /// Данные об обновлениях контекста обновлений
        /// </summary>
        public IEnumerable<UpdateClause> RestoreSessionEntries
        {
            get
            {
                return this._updateScriptsBetweenCommitOrRollback.Values;
            }
        }

        /// <summary>
        /// Генерирует обобщенный скрипт обновления
        /// </summary>
        public String GenerateTemplateUpdateScript(IEnumerable<UpdateClause> entries)
        {
            // Always includes the UPDATE CUBE header. Returns null for an empty entry list and
            // throws if the cube name is blank.
            var ub = new UpdateScriptBuilder(this.CubeName, this.SlicerProvider, this._paramsProvider, entries, this.TemplateUpdateScript);
            string script = ub.GenerateScript(false);
            return script;
        }

        protected virtual void OnUpdate()
        {
            if (this.Update != null)
            {
                this.Update(this, EventArgs.Empty);
            }
        }
    }
}
