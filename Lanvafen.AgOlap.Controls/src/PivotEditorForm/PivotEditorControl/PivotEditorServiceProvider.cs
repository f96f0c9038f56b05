/*
 * Maps a service type to one registered object. Lookups match the exact Type key and return null
 * when nothing is registered. Each type can be registered only once, and a null service is
 * rejected.
 */
using System;
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorServiceProvider : IServiceProvider
    {
        /// <summary>
        /// Keys are the Type given at registration, so after
        /// RegisterService&lt;IPivotEditorOptions&gt;(x), GetService(typeof(PivotEditorOptions))
        /// returns null.
        /// </summary>
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();


        #region IServiceProvider Members
        public object GetService(Type serviceType)
        {
            object v;
            if (_services.TryGetValue(serviceType, out v))
            {
                return v;
            }
            return null;
        }
        #endregion


        public void RegisterService(Type serviceType, object service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // A second registration throws and leaves the first service in place.
            if (!_services.ContainsKey(serviceType))
            {
                _services.Add(serviceType, service);
            }
            else
            {
                throw new InvalidOperationException("Service already exists");
            }
        }


        public void RegisterService<T>(object service)
        {
            // T only chooses the key and the object is not checked against it, so a mismatch shows
            // up later as an InvalidCastException in GetServiceExt.
            RegisterService(typeof(T), service);
        }

    }
}
