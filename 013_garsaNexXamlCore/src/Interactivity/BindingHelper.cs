using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Interactivity
{
  public static class BindingHelper
  {
    /// <summary>
    /// Copies only a local binding from source to target; returns false when the source has a local
    /// literal value or nothing set.
    /// </summary>
    public static bool CopyBinding(this DependencyObject target, DependencyObject source, DependencyProperty property)
    {
      return source.ReadLocalValue(property)
                   .As<BindingExpression>()
                   .Return(be => be.ParentBinding, null)
                   .Do(b => BindingOperations.SetBinding(target, property, b))
                   .Return(b => b != null, false);
    }
  }
}
