/*
 * Point counterpart of the color bridge. InputValue takes the point to animate toward and
 * OutputValue holds the animated result, with each change forwarded to AnimationBridgeBase's
 * handlers.
 */
using System.Windows;
using System.Windows.Media.Animation;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
	public class PointAnimationBridge : AnimationBridgeBase
	{
		public static readonly DependencyProperty InputValueProperty =
			DependencyPropertyManager.Register("InputValue", typeof(Point), typeof(PointAnimationBridge),
			                                   new PropertyMetadata(default(Point), DP.Callback<PointAnimationBridge>(o => o.OnInputValueChanged)));
		public Point InputValue
		{
			get { return (Point) GetValue(InputValueProperty); }
			set { SetValue(InputValueProperty, value); }
		}

		public override DependencyProperty InputValueDependencyProperty
		{
			get { return InputValueProperty; }
		}

		public static readonly DependencyProperty OutputValueProperty =
			DependencyPropertyManager.Register("OutputValue", typeof(Point), typeof(PointAnimationBridge),
				new PropertyMetadata(default(Point), DP.Callback<PointAnimationBridge>(o => o.OnOutputValueChanged)));
		public Point OutputValue
		{
			get { return (Point)GetValue(OutputValueProperty); }
			set { SetValue(OutputValueProperty, value); }
		}

		public override DependencyProperty OutputValueDependencyProperty
		{
			get { return OutputValueProperty; }
		}

		/// <summary>
		/// From is taken explicitly from the current OutputValue and To from InputValue. For
		/// example, an output at (0,0) and a new input of (10,5) give an animation from (0,0) to
		/// (10,5) with the bridge's easing.
		/// </summary>
		public override Timeline CreateTimeline()
		{
			return new PointAnimation
			       	{
							From = OutputValue,
			       		To = InputValue,
			       		EasingFunction = EasingFunction
			       	};
		}
	}
}
