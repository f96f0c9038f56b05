using System;
using System.Windows;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Typed registration through DependencyPropertyManager: the property type and owner are the type
    /// arguments, the default value is the type's default unless given, and the change callback calls the
    /// handler that the factory picks on the changed instance.
    /// </summary>
    public static class DPM
    {
        public static DependencyProperty Register<TProperty, TOwner>(string name) where TOwner : DependencyObject
        {
            return DependencyPropertyManager.Register(name, typeof(TProperty), typeof(TOwner), new PropertyMetadata(default(TProperty)));
        }

        public static DependencyProperty Register<TProperty, TOwner>(string name, Func<TOwner, Action> handlerFactory) where TOwner : DependencyObject
        {
            return Register(name, default(TProperty), handlerFactory);
        }

        public static DependencyProperty Register<TProperty, TOwner>(string name, TProperty defaultValue, Func<TOwner, Action> handlerFactory) where TOwner : DependencyObject
        {
            return DependencyPropertyManager.Register(name, typeof(TProperty), typeof(TOwner), new PropertyMetadata(defaultValue, DP.Callback(handlerFactory)));
        }

        public static DependencyPropertyKeyXm RegisterReadOnly<TProperty, TOwner>(string name) where TOwner : DependencyObject
        {
            return new DependencyPropertyKeyXm(DependencyPropertyManager.RegisterReadOnly(name, typeof(TProperty), typeof(TOwner), new ReadOnlyPropertyMetadata(default(TProperty))));
        }
    }
}
