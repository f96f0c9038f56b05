/*
 * Color bridge used by ColorAnimationExtension. InputValue receives the value to animate toward
 * and OutputValue holds the animated result. Changes to each are forwarded to the matching handler
 * in AnimationBridgeBase, and the two property accessors tell the extension which properties to
 * bind.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
	public class ColorAnimationBridge : AnimationBridgeBase
	{
		public static readonly DependencyProperty InputValueProperty =
			DependencyPropertyManager.Register("InputValue", typeof(Color), typeof(ColorAnimationBridge),
			                                   new PropertyMetadata(default(Color), DP.Callback<ColorAnimationBridge>(o => o.OnInputValueChanged)));
		public Color InputValue
		{
			get { return (Color) GetValue(InputValueProperty); }
			set { SetValue(InputValueProperty, value); }
		}

		public override DependencyProperty InputValueDependencyProperty
		{
			get { return InputValueProperty; }
		}

		public static readonly DependencyProperty OutputValueProperty =
			DependencyPropertyManager.Register("OutputValue", typeof(Color), typeof(ColorAnimationBridge),
				new PropertyMetadata(default(Color), DP.Callback<ColorAnimationBridge>(o => o.OnOutputValueChanged)));
		public Color OutputValue
		{
			get { return (Color)GetValue(OutputValueProperty); }
			set { SetValue(OutputValueProperty, value); }
		}

		public override DependencyProperty OutputValueDependencyProperty
		{
			get { return OutputValueProperty; }
		}

		/// <summary>
		/// From is left unset, so the animation starts from the animated property's current value
		/// and runs to InputValue with the bridge's easing. Duration and begin time are not set in
		/// this method.
		/// </summary>
		public override Timeline CreateTimeline()
		{
			return new ColorAnimation
			       	{
			       		To = InputValue,
			       		EasingFunction = EasingFunction
			       	};

		}
	}
}
