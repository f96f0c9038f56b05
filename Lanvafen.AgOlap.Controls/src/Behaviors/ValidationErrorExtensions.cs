using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lanvafen.AgOlap.Controls.Behaviors
{
    /// <summary>
    /// Shows or clears a validation error on an element whose value is not bound, through WPF's own
    /// validation (Validation.HasError, Validation.Errors and the error template), by way of a binding
    /// that the element gets for this alone.
    /// </summary>
    public static class ValidationErrorExtensions
    {
        private static readonly DependencyProperty ValidationTargetProperty =
            DependencyProperty.RegisterAttached("ValidationTarget", typeof(object), typeof(ValidationErrorExtensions), new PropertyMetadata(null));

        public static void SetValidationError(this FrameworkElement element, string error)
        {
            var expression = BindingOperations.GetBindingExpression(element, ValidationTargetProperty)
                             ?? (BindingExpression)BindingOperations.SetBinding(element, ValidationTargetProperty, new Binding { Source = element, Mode = BindingMode.OneTime });
            Validation.MarkInvalid(expression, new ValidationError(new ExceptionValidationRule(), expression, error, null));
        }

        public static void ClearValidationError(this FrameworkElement element)
        {
            var expression = BindingOperations.GetBindingExpression(element, ValidationTargetProperty);
            if (expression != null)
                Validation.ClearInvalid(expression);
        }
    }
}
