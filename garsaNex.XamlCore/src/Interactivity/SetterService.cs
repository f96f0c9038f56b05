/*
 * Keeps, for one target object, a stack of applied setters per dependency property, so the setter
 * added most recently supplies the value. AddSetter creates a DPSetterStack on first use for a
 * property; the stack records the target's local value and binds the target property through its
 * own Value to the top setter's value. Once a stack empties, the recorded local value is put back,
 * and once no stacks remain the service removes itself from the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using garsaNex.Core.Expressions;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Converters;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Interactivity {

    internal class SetterService: ServiceBase<DependencyObject> {
        #region Dependency properties

        /// <summary>
        /// Intermediate hop on each DPSetterStack: the target property binds to it once, and only
        /// its binding is redirected when the top setter changes.
        /// </summary>
        private static readonly DependencyProperty ValueProperty =
            DependencyPropertyManager.Register(
                "Value",
                typeof(object),
                typeof(DPSetterStack),
                new PropertyMetadata(null)
            );

        #endregion

        /// <summary>
        /// An entry lives only while its stack holds a setter, because RemoveSetter deletes and
        /// disposes stacks that become empty.
        /// </summary>
        private readonly Dictionary<DependencyProperty, DPSetterStack> dpSetterStacks = 
            new Dictionary<DependencyProperty, DPSetterStack>();

        public void AddSetter(AppliedSetter setter) {
            dpSetterStacks.GetValueOrCreate(
                setter.Property, 
                () => new DPSetterStack(Target, setter.Property)
            ).AddSetter(setter);
        }

        public void RemoveSetter(AppliedSetter setter) {
            var dps = dpSetterStacks.GetValueOrDefault(setter.Property, null);
            if (dps == null) return;

            dps.RemoveSetter(setter);

            if (!dps.IsEmpty) return;
            
            // Disposing hands the target back the local value it had before the stack bound it,
            // replacing the stack's binding.
            dps.Dispose();
            dpSetterStacks.Remove(setter.Property);
            
            if (dpSetterStacks.Count == 0) {
                Target.RemoveService<SetterService>();
            }
        }

        private class DPSetterStack: DependencyObject, IDisposable {
            private readonly List<AppliedSetter> settersStack = new List<AppliedSetter>();
            private readonly DependencyProperty _property;
            private readonly DependencyObject _target;
            private readonly object localValue;

            public DPSetterStack(DependencyObject target, DependencyProperty property) {
                _target = target;
                _property = property;
                localValue = target.ReadLocalValue(property);
                BindingOperations.SetBinding(
                    target,
                    property,
                    new Binding {
                        Path = new PropertyPath(ValueProperty),
                        Source = this,
                        Converter = TargetNullValueConverter.Instance,
                    }
                );
            }

            public void AddSetter(AppliedSetter setter) {
                settersStack.Add(setter);
                UpdateValueBinding();
            }

            public void RemoveSetter(AppliedSetter setter) {
                // Read before removal: only removing the top setter changes which value wins, so
                // removing a lower one leaves the binding untouched.
                var isLast = settersStack.LastOrDefault() == setter;
                settersStack.Remove(setter);

                if (isLast) UpdateValueBinding();
            }

            public bool IsEmpty {
                get { return settersStack.Count == 0; }
            }

            /// <summary>
            /// Binds Value to the last setter added, or clears it back to its null default when
            /// none remain.
            /// </summary>
            private void UpdateValueBinding() {
                settersStack.LastOrDefault().Do(
                    s => BindingOperations.SetBinding(
                        this,
                        ValueProperty,
                        new Binding {
                            Path = new PropertyPath(AppliedSetter.ValueProperty),
                            Source = s,
                        }
                    )
                ).ElseDo(
                    () => ClearValue(ValueProperty)
                );
            }

            /// <summary>
            /// ReadLocalValue gave UnsetValue when the target had no local value, so the property
            /// is cleared back to its style or default value; otherwise the old local value is
            /// written back.
            /// </summary>
            public void Dispose() {
                if (localValue == DependencyProperty.UnsetValue) {
                    _target.ClearValue(_property);
                }
                else {
                    _target.SetValue(_property, localValue);
                }
            }
        }
    }
}
