using System;
using System.Windows;
using System.Windows.Data;
using garsaNex.XamlCore.Converters;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Base of the interactivity setters. Apply sets the resolved property of the interactivity target
    /// to Value (a Binding is evaluated; with ProxifyBindings it is evaluated where the target sits in
    /// the tree) until Undo. Here, not in WPF's own SetterBase, whose constructor is internal.
    /// </summary>
    public abstract class SetterBase : InteractivityObjectBase<SetterBase>
    {
        /// <summary>
        /// The value being applied, converted to the property's type; AppliedSetter follows it.
        /// </summary>
        public static readonly DependencyProperty ActualValueProperty = DependencyPropertyManager.Register(
            "ActualValue", typeof(object), typeof(SetterBase), new PropertyMetadata(null));

        private object value;
        private AppliedSetter appliedSetter;
        private IDisposable valueProxy;

        public object Value
        {
            get { return value; }
            set
            {
                CheckSeal();
                this.value = value;
            }
        }

        /// <summary>
        /// Set for the setters of a style: like a style's own setters, they leave a property that has
        /// a local value alone.
        /// </summary>
        internal bool IsInStyle { get; set; }

        internal DependencyObject ActualTarget
        {
            get { return InteractivityTarget; }
        }

        internal DependencyProperty ActualProperty { get; private set; }

        public override void CopyMembers(SetterBase source)
        {
            Value = source.Value;
        }

        /// <summary>
        /// The property to set on ActualTarget, or null when there is none.
        /// </summary>
        protected abstract DependencyProperty ResolveActualProperty();

        /// <summary>
        /// Does nothing while applied, or without a target or property.
        /// </summary>
        internal void Apply()
        {
            if (appliedSetter != null || ActualTarget == null)
                return;
            ActualProperty = ResolveActualProperty();
            if (ActualProperty == null)
                return;
            if (IsInStyle && ActualTarget.ReadLocalValue(ActualProperty) != DependencyProperty.UnsetValue)
                return;

            var binding = Value as BindingBase;
            if (binding == null)
                SetValue(ActualValueProperty, XamlConverterUtil.ConvertValue(Value, DependencyPropertyManager.GetPropertyType(ActualProperty)));
            else if (ProxifyBindings)
                valueProxy = BindingProxyUtil.CreateProxy(ActualTarget, binding, this, ActualValueProperty);
            else
                BindingOperations.SetBinding(this, ActualValueProperty, binding);

            appliedSetter = new AppliedSetter(this);
        }

        /// <summary>
        /// Gives the property back what it had before Apply; does nothing when not applied.
        /// </summary>
        internal void Undo()
        {
            if (appliedSetter == null)
                return;
            appliedSetter.Dispose();
            appliedSetter = null;
            if (valueProxy != null)
            {
                valueProxy.Dispose();
                valueProxy = null;
            }
            ClearValue(ActualValueProperty);
        }

        public override void Dispose()
        {
            base.Dispose();
            Undo();
        }
    }
}
