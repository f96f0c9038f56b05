/*
 * Double-valued variant of AnimationBridgeBase. It declares InputValue and OutputValue as double
 * dependency properties and hands them to the base through the two overrides. It builds a
 * DoubleAnimation that runs toward InputValue with the base's EasingFunction. Changes to either
 * property are routed to OnInputValueChanged or OnOutputValueChanged on the owning bridge.
 */
using global::System.Windows;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
    public class DoubleAnimationBridge : AnimationBridgeBase
    {
        public double InputValue
        {
            get { return (double)GetValue(InputValueProperty); }
            set { SetValue(InputValueProperty, value); }
        }
        /// <summary>
        /// Defaults to 0.0. Each change calls OnInputValueChanged on the bridge whose value
        /// changed.
        /// </summary>
        public static readonly DependencyProperty InputValueProperty =
            DependencyPropertyManager.Register("InputValue",
            typeof(double), typeof(DoubleAnimationBridge),
            new PropertyMetadata((double)0.0, DP.Callback<DoubleAnimationBridge>(o => o.OnInputValueChanged)));

        public override DependencyProperty InputValueDependencyProperty
        {
            get { return InputValueProperty; }
        }

        public double OutputValue
        {
            get { return (double)GetValue(OutputValueProperty); }
            set { SetValue(OutputValueProperty, value); }
        }
        /// <summary>
        /// Defaults to 0.0. Each change calls OnOutputValueChanged on the bridge whose value
        /// changed.
        /// </summary>
        public static readonly DependencyProperty OutputValueProperty =
            DependencyPropertyManager.Register("OutputValue",
            typeof(double), typeof(DoubleAnimationBridge),
            new PropertyMetadata((double)0.0, DP.Callback<DoubleAnimationBridge>(o => o.OnOutputValueChanged)));

        public override DependencyProperty OutputValueDependencyProperty
        {
            get { return OutputValueProperty; }
        }

        /// <summary>
        /// Only To is set, so the animation starts from the animated property's current value.
        /// Duration is left unset.
        /// </summary>
        public override global::System.Windows.Media.Animation.Timeline CreateTimeline()
        {
            return new global::System.Windows.Media.Animation.DoubleAnimation
            {
                To = InputValue,
                EasingFunction = EasingFunction,
            };
        }
    }
}
