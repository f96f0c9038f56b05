using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// Set of methods for work with services.
    /// </summary>
    public static class ServiceProviderExtension
    {
        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <typeparam name="T">Type of service</typeparam>
        /// <param name="service">Service provider to use</param>
        public static T GetServiceExt<T>(this IServiceProvider service)
        {
            // An unregistered type yields null, which the cast keeps for reference types. For a
            // value-type T it throws NullReferenceException.
            return (T)service.GetService(typeof(T));
        }
    }
}
