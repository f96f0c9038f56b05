/*
 * Opens or closes a trigger depending on whether a property of a source object equals a configured
 * value. Sealing binds ActualSource to the element named by SourceName or to the interactivity
 * target, and each source change resolves Property against it into ActualProperty. Setting
 * ActualProperty binds SourceValue to that property on the source and converts Value to its type
 * as ActualValue; a change to either side re-evaluates State.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Converters;
using garsaNex.XamlCore.Experimental;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity {

    /// <summary>
    /// Represents an attached behavior trigger.
    /// </summary>
    public class Trigger: TriggerBase {
        #region Dependency properties

        /// <summary>
        /// Holds the source object itself; its callback resolves the watched property for the new
        /// source and then re-evaluates State.
        /// </summary>
        private static readonly DependencyProperty ActualSourceProperty =
            DependencyPropertyManager.Register(
                "ActualSource",
                typeof(DependencyObject),
                typeof(Trigger),
                new PropertyMetadata(
                    null,
                    DP.Callback<Trigger>(t => t.OnActualSourceChanged)
                )
            );

        /// <summary>
        /// Bound to ActualProperty on ActualSource, so every change of the watched value
        /// re-evaluates State.
        /// </summary>
        private static readonly DependencyProperty SourceValueProperty =
            DependencyPropertyManager.Register(
                "SourceValue",
                typeof(object),
                typeof(Trigger),
                new PropertyMetadata(
                    null,
                    DP.Callback<Trigger>(t => t.UpdateTriggerState())
                )
            );

        #endregion

        /// <summary>
        /// The two actual fields are derived from the user-set _property and _value and are
        /// recomputed when those or the source change.
        /// </summary>
        private DependencyProperty _actualProperty;
        private object _actualValue;
        private DependencyProperty _property;
        private object _value;

        #region Properties

        private DependencyProperty ActualProperty {
            get {
                return _actualProperty;
            }
            // Both the SourceValue binding and the conversion of Value depend on the resolved
            // property, so each change redoes both.
            set {
                _actualProperty = value;
                UpdateValueBinding();
                ResolveActualValue();
            }
        }

        internal DependencyObject ActualSource {
            get {
                return this.GetValue<DependencyObject>(ActualSourceProperty);
            }
        }

        private object ActualValue {
            get {
                return _actualValue;
            }
            set {
                // Object operands make this a reference comparison, so equal values held in
                // different instances still count as a change.
                if (_actualValue == value) return;
                _actualValue = value;
                OnActualValueChanged();
            }
        }

        /// <summary>
        /// Gets or sets a property to trigger setters.
        /// </summary>
        [TypeConverter(typeof(DPTypeConverter))]
        public DependencyProperty Property {
            get {
                return _property;
            }
            set {
                _property = value;
                ResolveActualProperty();
            }
        }

        /// <summary>
        /// Gets or sets the name of the source object.
        /// </summary>
        public string SourceName { get; set; }

        private object SourceValue {
            get {
                return GetValue(SourceValueProperty);
            }
        }

        /// <summary>
        /// Gets or sets the value that triggers the setters. 
        /// </summary>
        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
                ResolveActualValue();
            }
        }

        #endregion
        
        /// <summary>
        /// Copies member values from the source trigger.
        /// </summary>
        /// <param name="source"></param>
        public override void CopyMembers(TriggerBase source) {
            base.CopyMembers(source);

            var t = (Trigger) source;
            // Must be set before sealing, because Seal reads SourceName to choose how the source
            // is bound.
            SourceName = t.SourceName;
            Property = t.Property;
            Value = t.Value;
        }

        public override void Dispose() {
            base.Dispose();

            // Removing the binding stops the trigger following the source; if SourceValue was not
            // null, its callback re-evaluates State once more.
            ClearValue(SourceValueProperty);
        }

        /// <summary>
        /// Seals the trigger.
        /// </summary>
        protected override void Seal() {
            base.Seal();

            // With no path and BindsDirectlyToSource, the binding yields the source object itself:
            // the element found by ElementName in the name scope, or the interactivity target.
            var actualSourceBinding = SourceName != null ?
                new Binding {
                    ElementName = SourceName,
                    BindsDirectlyToSource = true,
                }
                :
                new Binding {
                    Source = InteractivityTarget,
                    BindsDirectlyToSource = true,
                }
            ;

            BindingOperations.SetBinding(this, ActualSourceProperty, actualSourceBinding);

            if (ProxifyBindings) {
                this.ProxifyBindingProperty(InteractivityTarget, ActualSourceProperty);
            }
        }

        private void OnActualSourceChanged() {
            ResolveActualProperty();
            UpdateTriggerState();
        }

        private void OnActualValueChanged() {
            UpdateTriggerState();
        }

        private void ResolveActualProperty() {
            // A null Property, or a null result from the helper, leaves ActualProperty null, which
            // clears SourceValue.
            ActualProperty = Property.Return(p => InteractivityHelper.ResolveProperty(ActualSource, p), null);
        }

        private void ResolveActualValue() {
            // Without a resolved property Value stays unconverted; a null Value then meets the
            // cleared, null SourceValue and, as UpdateTriggerState compares them, opens the
            // trigger.
            ActualValue = ActualProperty.Return(p => XamlConverterUtil.ConvertValue(Value, DependencyPropertyManager.GetPropertyType(p)), Value);
        }

        private void UpdateTriggerState() {
            // Opened only while the watched value equals the converted Value; a null source
            // value equals a null Value.
            State = XamlValueComparer.IsEqual(SourceValue, ActualValue) ? 
                TriggerState.Opened : TriggerState.Closed;
        }

        /// <summary>
        /// Needs both a source and a resolved property; otherwise SourceValue is cleared and State
        /// is re-evaluated against null.
        /// </summary>
        private void UpdateValueBinding() {
            if (ActualSource != null && ActualProperty != null)
                BindingOperations.SetBinding(
                    this,
                    SourceValueProperty, 
                    new Binding {
                        Path = new PropertyPath(ActualProperty),
                        Source = ActualSource,
                    }
                );
            else
                ClearValue(SourceValueProperty);
        }
    }

}
