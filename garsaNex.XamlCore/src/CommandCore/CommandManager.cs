using System.Linq;
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// Keeps the command bindings of elements and finds the one a routed command goes to.
    /// </summary>
    public static class CommandManager
    {
        private static readonly DependencyProperty CommandBindingsProperty = DependencyPropertyManager.RegisterAttached(
            "CommandBindings", typeof(CommandBindingCollection), typeof(CommandManager), new PropertyMetadata(null));

        /// <summary>
        /// Created on first request.
        /// </summary>
        public static CommandBindingCollection GetCommandBindings(UIElement element)
        {
            return element.GetValueOrCreate(CommandBindingsProperty, () => new CommandBindingCollection());
        }

        /// <summary>
        /// The first binding of the command on the target, else on its nearest visual ancestor that has
        /// one; owner is the element that holds it. Null (and a null owner) when there is none.
        /// </summary>
        internal static CommandBinding FindCommandBinding(RoutedCommand command, UIElement target, out UIElement owner)
        {
            foreach (var element in target.VisualAncestorsAndSelf().OfType<UIElement>())
            {
                var binding = element.GetValue<CommandBindingCollection>(CommandBindingsProperty)
                                     .Return(c => c.FirstOrDefault(b => b.Command == command), null);
                if (binding != null)
                {
                    owner = element;
                    return binding;
                }
            }
            owner = null;
            return null;
        }
    }
}
