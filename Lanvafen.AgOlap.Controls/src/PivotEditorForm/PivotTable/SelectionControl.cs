/*
 * Templated control that turns a left-button press on its "dragElement" template part into a
 * DragStart event, passing the original mouse arguments along.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class SelectionControl: Control
    {
        FrameworkElement _dragElement;

        public SelectionControl()
        {
            DefaultStyleKey = typeof(SelectionControl);
        }

        public event EventHandler<MouseButtonEventArgs> DragStart;

        protected virtual void OnDragStart(MouseButtonEventArgs e)
        {
            var handler = DragStart;
            if (handler != null) handler(this, e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a FrameworkElement named "dragElement"; if it is missing,
            // the next line throws, and a part of another type fails this cast.
            _dragElement = (FrameworkElement) GetTemplateChild("dragElement");
            _dragElement.MouseLeftButtonDown += OnDragElementMouseLeftButtonDown;
        }

        void OnDragElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnDragStart(e);
        }
    }
}
