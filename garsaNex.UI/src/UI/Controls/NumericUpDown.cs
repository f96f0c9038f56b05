/*
 * A numeric spin box that builds its own content: a text box beside a column of two repeat
 * buttons. Every write to Value passes through CoerceToRange, whether it comes from a button, the
 * text box or a binding, and a change to Minimum or Maximum coerces Value again. Each real change
 * of Value rewrites the text and raises ValueChanging with the old and new numbers. Typed text is
 * read only on Enter or when focus leaves, through TakeText.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using garsaNex.Core;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A number between Minimum and Maximum, typed into a text box (taken on Enter or when focus leaves)
    /// or stepped by 1 with the up and down buttons. ValueChanging reports each new value with the old one.
    /// </summary>
    public class NumericUpDown : ContentControl
    {
        public static readonly DependencyProperty MinimumProperty = DependencyPropertyManager.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(0.0, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyPropertyManager.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata(100.0, OnRangeChanged));

        public static readonly DependencyProperty ValueProperty = DependencyPropertyManager.Register("Value", typeof(double), typeof(NumericUpDown), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceToRange));

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public NumericUpDown()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 6 };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 6 };
            // Steps go through coercion, so at Maximum 100 a click on up leaves Value at 100 and
            // raises nothing.
            up.Click += (sender, e) => Value += 1;
            down.Click += (sender, e) => Value -= 1;
            textBox.LostFocus += (sender, e) => TakeText();
            textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    TakeText();
            };

            var buttons = new UniformGrid { Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(textBox);
            grid.Children.Add(buttons);
            // The buttons take the auto-sized second column, and the text box stays in the first,
            // which fills the rest of the width.
            Grid.SetColumn(buttons, 1);
            Content = grid;
            // The default Value raises no change callback, so the first text is written here.
            UpdateText();
        }

        public event EventHandler<PropertyChangingEventArgsXm<double>> ValueChanging;

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A number replaces the value (kept within the range); other text goes back to the value.
        /// </summary>
        private void TakeText()
        {
            double value;
            if (double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                Value = value;
            // Needed even after a successful parse: typing 150 while Value is already at Maximum
            // 100 coerces to 100, no change is raised, and only this line puts "100" back in the
            // box.
            UpdateText();
        }

        private void UpdateText()
        {
            textBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private static object CoerceToRange(DependencyObject d, object value)
        {
            var control = (NumericUpDown)d;
            // Clamps to Maximum first, then Minimum: with Minimum 0 and Maximum 100, 150 becomes
            // 100 and -5 becomes 0. If Minimum is above Maximum, Minimum wins.
            return Math.Max(control.Minimum, Math.Min(control.Maximum, (double)value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-coercing lets a narrowed range pull Value in: with Value 80, setting Maximum to
            // 50 makes Value 50 and raises ValueChanging.
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (NumericUpDown)d;
            control.UpdateText();
            var handler = control.ValueChanging;
            if (handler != null)
                handler(control, new PropertyChangingEventArgsXm<double>((double)e.OldValue, (double)e.NewValue));
        }
    }
}
