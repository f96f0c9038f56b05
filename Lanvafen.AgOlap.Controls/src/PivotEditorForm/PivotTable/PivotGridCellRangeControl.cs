/*
 * Base pivot grid cell that adds a service provider with a change hook, a CanReuse flag read by
 * the cell generator, and an IsFocused dependency property kept in step with focus through
 * OnGotFocus and OnLostFocus.
 */
using System;
using System.Windows;
using garsaNex.Core;
using garsaNex.XamlCore;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI.Panels;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Базовый класс для визуальных ячеек в грида плотного стола.
    /// </summary>
    public class PivotGridCellRangeControl : CellRangeControl
    {
        private IServiceProvider _serviceProvider;

        /// <summary>
        /// Провайдер сервисов, используемый в данный момент.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            set
            {
                // ReferenceEquals skips the hook only when the very same provider instance is
                // assigned again, whatever equality the provider type defines.
                if (object.ReferenceEquals(_serviceProvider, value))
                    return;

                var oldServiceProvider = _serviceProvider;
                _serviceProvider = value;
                OnServiceProviderChanged(oldServiceProvider);
            }
        }

        /// <summary>
        /// Defaults to true. When a reusing generation pass starts, cells left true are released to
        /// the pool, while cells set to false are kept and mapped by their range.
        /// </summary>
        private bool _canReuse = true;
        public bool CanReuse
        {
            get { return _canReuse; }
            set { _canReuse = value; }
        }

        #region IsFocused

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register("IsFocused", typeof(bool), typeof(PivotGridCellRangeControl), new PropertyMetadata(false,
                garsaNex.XamlCore.PropertyCore.DP.Callback<PivotGridCellRangeControl>(c => c.OnIsFocusedChanged, false)));

        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); } 
            // The protected setter leaves changes to focus handling here or in subclasses; the
            // base focus handlers run before the flag is updated.
            protected set { SetValue(IsFocusedProperty, value); }
        }
        #endregion

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            IsFocused = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            IsFocused = false;
        }

        protected virtual void OnIsFocusedChanged()
        {

        }

        protected virtual void OnServiceProviderChanged(IServiceProvider oldServiceProvider)
        {
        }
    }
}
