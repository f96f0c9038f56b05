using System;
using System.Windows;
using System.Windows.Markup;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore {

    /// <summary>
    /// Extension methods for <see cref="IServiceProvider"/>.
    /// </summary>
    public static class IServiceProviderExtensions {
        private static readonly Char[] separator = { '.' };

        /// <summary>
        /// Gets the target property from the service provider.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public static DependencyProperty GetTargetProperty(this IServiceProvider serviceProvider) {
            // Throws NullReferenceException if the provider offers no IProvideValueTarget.
            var target = (IProvideValueTarget) serviceProvider.GetService(typeof(IProvideValueTarget));

            // WPF hands the dependency property itself; otherwise null when the target is not a CLR
            // property or has no matching dependency property.
            return target.TargetProperty as DependencyProperty ?? target.TargetProperty.As<System.Reflection.PropertyInfo>().Return<System.Reflection.PropertyInfo, DependencyProperty>(DependencyPropertyManager.GetDependencyProperty, null);
        }

        /// <summary>
        /// Resolves the specified property to <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="property"></param>
        /// <returns>The resolved <see cref="DependencyProperty"/>.</returns>
        public static DependencyProperty ResolveDependencyProperty(this IServiceProvider serviceProvider, string property) {
            if (serviceProvider == null) return null;

            var typeResolver = (IXamlTypeResolver) serviceProvider.GetService(typeof(IXamlTypeResolver));
            // Accepts "Type.Property" with optional surrounding parentheses, e.g.
            // "(Button.ActualWidth)" gives ["Button", "ActualWidth"]; any other number of
            // dot-separated parts returns null.
            var split = property.Trim('(', ')').Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 2) return null;
            
            // The type name may carry an XML namespace prefix, which the markup type resolver
            // interprets.
            var prefixedType = typeResolver.Resolve(split[0]); // "Button"
            if (prefixedType == null) return null;
            
            var nativeProperty = split[1]; // "ActualWidth"

            var dp = DependencyPropertyManager.GetDependencyProperty(nativeProperty, prefixedType);
            if (dp == null) return null;
            
            return dp;
        }
    }
}
