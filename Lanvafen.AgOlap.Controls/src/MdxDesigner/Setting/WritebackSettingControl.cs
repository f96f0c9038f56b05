using System;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner.Setting
{
    /// <summary>
    /// Edits how a written-back value is spread: the allocation method, equal or weighted, the
    /// value allocation, and the weight expression, which only a weighted allocation uses. Call
    /// Initialize before GetWrapper.
    /// </summary>
    public class WritebackSettingControl : UserControl
    {
        /// <summary>
        /// The items are boxed enum values, so a selection is matched with Equals and read back by
        /// unboxing.
        /// </summary>
        private readonly ComboBox _methodAllocation = new ComboBox { ItemsSource = Enum.GetValues(typeof(WritebackMethodAllocationType)) };
        private readonly ComboBox _valueAllocate = new ComboBox { ItemsSource = Enum.GetValues(typeof(WritebackValueAllocationType)) };
        private readonly TextBox _weighExpression = new TextBox();

        public WritebackSettingControl()
        {
            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            UiHelper.AddRow(grid, Localization.SettingControl_Writeback_CalculateMode_MethodAllocation, _methodAllocation);
            UiHelper.AddRow(grid, Localization.SettingControl_Writeback_CalculateMode_ValueAllocate, _valueAllocate);
            UiHelper.AddRow(grid, Localization.SettingControl_Writeback_CalculateMode_WeighExpression, _weighExpression);
            _methodAllocation.SelectionChanged += (sender, args) => UpdateWeighExpressionState();
            Content = grid;
        }

        public void Initialize(WriteBackSettingWrapper wrapper)
        {
            // The boxed enum values match ItemsSource items by value, so assigning the wrapper's
            // values selects them.
            _methodAllocation.SelectedItem = wrapper.MethodAllocation;
            _valueAllocate.SelectedItem = wrapper.ValueAllocate;
            _weighExpression.Text = wrapper.WeighExpression;
            // Sets the enabled state directly, because assigning a value already selected raises
            // no SelectionChanged.
            UpdateWeighExpressionState();
        }

        /// <summary>
        /// A new wrapper with the settings as edited.
        /// </summary>
        public WriteBackSettingWrapper GetWrapper()
        {
            // With no selection the unboxing casts throw, which is why Initialize must come first.
            return new WriteBackSettingWrapper
            {
                MethodAllocation = (WritebackMethodAllocationType)_methodAllocation.SelectedItem,
                ValueAllocate = (WritebackValueAllocationType)_valueAllocate.SelectedItem,
                WeighExpression = _weighExpression.Text
            };
        }

        private void UpdateWeighExpressionState()
        {
            // Equals compares the boxed values; == on the object would compare references and
            // never be true.
            _weighExpression.IsEnabled = Equals(_methodAllocation.SelectedItem, WritebackMethodAllocationType.Weighted);
        }
    }
}
