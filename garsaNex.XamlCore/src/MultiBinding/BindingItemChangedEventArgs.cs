/*
 * Carries the BindingItem whose Binding changed, as re-raised by BindingCollection.
 */
using System;

namespace garsaNex.XamlCore.MultiBinding
{
  public class BindingItemChangedEventArgs : EventArgs
  {
    public BindingItem BindingItem { get; private set; }

    public BindingItemChangedEventArgs(BindingItem bindingItem)
    {
      BindingItem = bindingItem;
    }
  }
}
