/*
 * Event data carrying the source of a change, its old and new values and the changed property. All
 * are typed as object and fixed at construction.
 */
using System;
using System.Windows;

namespace garsaNex.XamlCore.PropertyCore
{
  public class PropertyChangedEventArgsEx : EventArgs
  {
    public readonly object NewValue;
    public readonly object OldValue;
    public readonly object Property;
    public readonly object Source;

    public PropertyChangedEventArgsEx(object source, object oldValue, object newValue, object property)
    {
      OldValue = oldValue;
      NewValue = newValue;
      Property = property;
      Source = source;
    }
  }
}
