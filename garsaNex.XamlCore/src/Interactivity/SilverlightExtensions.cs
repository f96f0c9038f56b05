/*
 * Deep-clones an object by reflection. It creates an instance of the runtime type and walks its
 * public properties. A property is copied when it has both a getter and a setter, or when its type
 * implements IList. DependencyObject values are cloned recursively, and other values are copied by
 * reference.
 */
using System.Linq;
using System.Reflection;
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
  public static class SilverlightExtensions
  {
    public static T Clone<T>(this T source)
    {
      var obj = ReflexionUtilInt.CreateInstance(source.GetType());

      // Copy properties and collections
      foreach (var pi in source.GetType().GetProperties().Where(pi => pi.GetGetMethod() != null && 
                                                                      pi.GetSetMethod() != null || 
                                                                      pi.PropertyType.GetInterface("IList", true) != null))
      {
        // A collection property is filled item by item through Count, Item and Add on the clone's
        // existing collection, even if it has a setter. The collection must already exist on the
        // new instance.
        if (pi.PropertyType.GetInterface("IList", true) != null)
        {
          // using interface should be fine for most collections. Note that Collection<T>, ObservableCollection<T> and all dependency collections implement it
          var sourceCount = (int) pi.PropertyType.InvokeMember("get_Count", BindingFlags.InvokeMethod, null, pi.GetValue(source, null), null);
          for (int iSource = 0; iSource < sourceCount; iSource++)
          {
            var item = pi.PropertyType.InvokeMember("get_Item", 
                                                    BindingFlags.InvokeMethod, 
                                                    null, 
                                                    pi.GetValue(source, null),
                                                    new object[] { iSource });

            var itemCopy = item;
            var depObj = item as DependencyObject; // IList can contain value types and strings
            // Only DependencyObject items are cloned. Strings and value types are added as they
            // are.
            if (depObj != null) itemCopy = depObj.Clone();
            pi.PropertyType.InvokeMember("Add", BindingFlags.InvokeMethod, null, pi.GetValue(obj, null), new[] { itemCopy });
          }
        }
        else if(pi.Name != "Item")
        {
          var oldValue = pi.GetGetMethod().Invoke(source, new object[] {});
          if (oldValue is DependencyObject) oldValue = ((DependencyObject) oldValue).Clone();
          // Null values are not written, so the new instance keeps its own default.
          if (oldValue != null ) pi.GetSetMethod().Invoke(obj, new[] {oldValue});
        }
        else
        {
          // collection item
          var sourceCount = (int) source.GetType().GetProperty("Count").GetGetMethod().Invoke(source, new object[] {});
          for (int iSource = 0; iSource < sourceCount; iSource++)
          {
            var item = pi.GetGetMethod().Invoke(source, new object[] {iSource});
            if (item is DependencyObject) item = ((DependencyObject) item).Clone();
            pi.ReflectedType.GetMethod("Add").Invoke(obj, new[] {item});
          }
        }
      }
      return (T) obj;
    }

  }
}
