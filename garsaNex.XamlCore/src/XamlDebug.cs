using System;
using System.Linq;
using System.Windows;

namespace garsaNex.XamlCore {

    /// <summary>
    /// This class is only for debugging purpose.
    /// </summary>
    internal static class XamlDebug {

        /// <summary>
        /// One qualified property name per line; setters that are not Setter instances are left
        /// out.
        /// </summary>
        public static String SettersCollectionDisplay(SetterBaseCollection setters) {
            return String.Join(
                "\n",
                setters.OfType<Setter>().Select(s => DependencyPropertyManager.GetQualifiedName(s.Property))
            );
        }
    }
}
