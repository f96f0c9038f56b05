using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Registers dependency properties and finds them again by name and owner type.
    /// </summary>
    public static class DependencyPropertyManager
    {
        private static readonly Dictionary<Tuple<string, Type>, DependencyProperty> registry = new Dictionary<Tuple<string, Type>, DependencyProperty>();

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            return Add(DependencyProperty.Register(name, propertyType, ownerType, metadata));
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            return Add(DependencyProperty.RegisterAttached(name, propertyType, ownerType, metadata));
        }

        public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            var key = DependencyProperty.RegisterReadOnly(name, propertyType, ownerType, metadata);
            Add(key.DependencyProperty);
            return key;
        }

        public static DependencyPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            var key = DependencyProperty.RegisterAttachedReadOnly(name, propertyType, ownerType, metadata);
            Add(key.DependencyProperty);
            return key;
        }

        /// <summary>
        /// The property behind a CLR wrapper: the one of the same name on its declaring type.
        /// </summary>
        public static DependencyProperty GetDependencyProperty(PropertyInfo propertyInfo)
        {
            return GetDependencyProperty(propertyInfo.Name, propertyInfo.DeclaringType);
        }

        /// <summary>
        /// Looks on the type and then on its base types: first among the properties registered here, then
        /// for a static field named after the property with the "Property" suffix (WPF's own properties).
        /// Null when neither has it.
        /// </summary>
        public static DependencyProperty GetDependencyProperty(string name, Type ownerType)
        {
            for (var type = ownerType; type != null; type = type.BaseType)
            {
                // The static constructor registers the type's properties, so it runs before the look-up.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                DependencyProperty dp;
                lock (registry)
                {
                    if (registry.TryGetValue(Tuple.Create(name, type), out dp))
                    {
                        return dp;
                    }
                }
                var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                dp = field == null ? null : field.GetValue(null) as DependencyProperty;
                if (dp != null)
                {
                    return dp;
                }
            }
            return null;
        }

        public static string GetName(this DependencyProperty dp)
        {
            return dp.Name;
        }

        public static Type GetPropertyType(DependencyProperty dp)
        {
            return dp.PropertyType;
        }

        /// <summary>
        /// "Owner.Name", e.g. "FrameworkElement.Width".
        /// </summary>
        public static string GetQualifiedName(DependencyProperty dp)
        {
            return dp.OwnerType.Name + "." + dp.Name;
        }

        private static DependencyProperty Add(DependencyProperty dp)
        {
            lock (registry)
            {
                registry[Tuple.Create(dp.Name, dp.OwnerType)] = dp;
            }
            return dp;
        }
    }
}
