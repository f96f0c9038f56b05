using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Exceptions;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    /// <summary>
    /// Метаинформация OlapGrid'а
    /// </summary>
    public class PivotGridMetaData
    {
        #region Fields

        private IEnumerable<AxisData> _actualAxes;

        #endregion

        #region public methods

        /// <summary>
        /// Актуальные оси
        /// </summary>
        public IEnumerable<AxisData> ActualAxes
        {
            get { return _actualAxes; }
        }

        /// <summary>
        /// Событие, вызываемое при обнаружении устаревших данных
        /// </summary>
        public event EventHandler<AxesEventArgs> ObsoleteDataOccurred;

        /// <summary>
        /// Метод для вызвова события ObsoleteDataOccured.
        /// </summary>
        protected virtual void OnObsoleteDataOccured(AxesEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            var handler = ObsoleteDataOccurred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Инициализация метаданных
        /// </summary>
        public void Initialize(IEnumerable<AxisData> axes)
        {
            // Stores the axes as given and immediately raises ObsoleteDataOccurred, so subscribers
            // reload data for them.
            _actualAxes = axes;

            OnObsoleteDataOccured(new AxesEventArgs(_actualAxes));
        }

        /// <summary>
        /// Инициализация метаданных
        /// </summary>
        public void Initialize(CellSetData cellSetData)
        {
            // Keeps at most the first two axes as a separate list, and unlike the other overload
            // raises no event.
            _actualAxes = cellSetData.Axes.Take(2).ToList();
        }

        /// <summary>
        /// Обновление данных
        /// </summary>
        /// <param name="onSelectCompletedAction">Действие, выполняемое по завершению</param>
        /// <param name="onErrorAction">Действие, выполняемое при ошибке</param>
        public void UpdateData(Action<CellSetData> onSelectCompletedAction, Action<AdomdResponseException> onErrorAction)
        {
            // The callbacks travel inside the event arguments; this class never calls them itself.
            OnObsoleteDataOccured(new AxesEventArgs(_actualAxes, onSelectCompletedAction, onErrorAction));
        }

        /// <summary>
        /// Обновление данных
        /// </summary>
        public void UpdateData()
        {
            OnObsoleteDataOccured(new AxesEventArgs(_actualAxes));
        }

        #endregion
    }
}
