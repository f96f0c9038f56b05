/*
 * Tracks a set of DependencyObjects as a context for one target, and publishes that set on the
 * target through the Context attached property while the service is attached. When the last object
 * is detached, the service removes itself from its target.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Experimental
{
    public class InherittanceContextService : ServiceBase<DependencyObject>
    {
        private readonly DependencyObjectCollection<DependencyObject> context = new DependencyObjectCollection<DependencyObject>();

        static readonly DependencyProperty ContextProperty =
            DependencyPropertyManager.RegisterAttached("Context", typeof (DependencyObjectCollection<DependencyObject>),
                typeof (InherittanceContextService), new PropertyMetadata(null));

        public T AttachContext<T>(T dependencyObject) where T : DependencyObject
        {
            // Duplicates are skipped, and the argument is returned so the call can wrap an
            // expression.
            if (!context.Contains(dependencyObject))
            {
                context.Add(dependencyObject);
            }
            return dependencyObject;
        }

        public void DetachContext(DependencyObject dependencyObject)
        {
            context.Remove(dependencyObject);
            if (context.Count == 0)
            {
                // RemoveService detaches and disposes this service, then drops it from the
                // target's container.
                Target.RemoveService<InherittanceContextService>();
            }
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            Target.SetValue(ContextProperty, context);
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            Target.ClearValue(ContextProperty);
        }

        public override void Dispose()
        {
            base.Dispose();
            context.Clear();
        }
    }
}
