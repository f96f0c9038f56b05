/*
 * Attached property that gives a dependency object its BindingCollection. GetBindingCollection
 * asks GetValueOrCreate for it and supplies a factory that builds a collection owned by that same
 * object.
 */
using System.Windows;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.MultiBinding
{
  public static class MultiBinding
  {
    public static readonly DependencyProperty BindingCollectionProperty =
        DependencyPropertyManager.RegisterAttached("BindingCollection", typeof(BindingCollection), typeof(MultiBinding), new PropertyMetadata((PropertyChangedCallback)null));

    public static BindingCollection GetBindingCollection(DependencyObject dependencyObject)
    {
      return dependencyObject.GetValueOrCreate(BindingCollectionProperty, () => new BindingCollection(dependencyObject));
    }
  }
}
