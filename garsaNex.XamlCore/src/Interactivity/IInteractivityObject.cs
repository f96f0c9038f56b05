using System;
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Core interface for triggers, actions and condition objects.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IInteractivityObject<T> : IDeepCloneable<T>, ISealable, IDisposable
        where T : class
    {
        /// <summary>
        /// Object that supplies data to the trigger, action or condition, separate from the target
        /// it acts on.
        /// </summary>
        DependencyObject DataObject { get; set; }

        DependencyObject InteractivityTarget { get; set; }

        Boolean ProxifyBindings { get; set; }
    }
}
