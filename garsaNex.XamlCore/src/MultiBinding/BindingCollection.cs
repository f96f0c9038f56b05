/*
 * Holds the binding items attached to one element. When items are added, each is given that
 * element and the collection subscribes to its change event; when items are removed, the element
 * is cleared and the subscription dropped. Every item change is raised again as one
 * BindingItemChanged event that carries the item, so a listener watches the collection instead of
 * each item. GetNamedBinding finds an item by its Key.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace garsaNex.XamlCore.MultiBinding
{
  /// <summary>
  /// Collection of BindingItem items.
  /// </summary>
  public class BindingCollection : DependencyObjectCollection<BindingItem>
  {
    /// <summary>
    /// Owner element, set once in the constructor and given to every item added later.
    /// </summary>
    private readonly DependencyObject element;

    /// <summary>
    /// Raised when <see cref="BindingItem"/> raises <see cref="BindingItem.BindingChanged"/> event.
    /// </summary>
    public event EventHandler<BindingItemChangedEventArgs> BindingItemChanged;

    /// <summary>
    /// Raises the <see cref="BindingItemChanged"/> event.
    /// </summary>
    /// <param name="e">The <see cref="BindingItemChangedEventArgs" /> instance containing the event data.</param>
    protected virtual void OnBindingItemChanged(BindingItemChangedEventArgs e)
    {
      // Copying to a local first means a handler removed between the null check and the call
      // cannot cause a null invocation.
      var handler = BindingItemChanged;
      if (handler != null) handler(this, e);
    }

    public BindingCollection(DependencyObject element)
    {
      this.element = element;
      // Subscribing here wires up every item added after construction, including items added from
      // XAML.
      CollectionChanged += OnCollectionChanged;
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      // A Replace carries both lists, so the new item is attached before the old one is detached.
      if (notifyCollectionChangedEventArgs.NewItems != null)
        foreach (BindingItem item in notifyCollectionChangedEventArgs.NewItems)
        {
          item.Element = element;
          item.BindingChanged += OnBindingItemChanged;
        }
      if (notifyCollectionChangedEventArgs.OldItems != null)
        foreach (BindingItem item in notifyCollectionChangedEventArgs.OldItems)
        {
          item.Element = null;
          item.BindingChanged -= OnBindingItemChanged;
        }
    }

    /// <summary>
    /// The cast holds because this handler is subscribed only on BindingItem instances in
    /// OnCollectionChanged.
    /// </summary>
    void OnBindingItemChanged(object sender, EventArgs eventArgs)
    {
      OnBindingItemChanged(new BindingItemChangedEventArgs((BindingItem)sender));
    }

    public BindingItem GetNamedBinding(string name)
    {
      // Returns null when no item has the key; if two items share it, SingleOrDefault throws
      // InvalidOperationException.
      return this.SingleOrDefault(b => b.Key == name);
    }
  }
}
