using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Animates the output value toward each new input value with the timeline CreateTimeline makes,
    /// given Duration and (when set) BeginTime here. A storyboard that has brought the output to the
    /// input is let go, and the output keeps that value as its own.
    /// </summary>
    public abstract class AnimationBridgeBase : DependencyObject
    {
        private Storyboard storyboard;

        public abstract DependencyProperty InputValueDependencyProperty { get; }

        public abstract DependencyProperty OutputValueDependencyProperty { get; }

        public IEasingFunction EasingFunction { get; set; }

        public Duration Duration { get; set; }

        public TimeSpan? BeginTime { get; set; }

        public abstract Timeline CreateTimeline();

        protected void OnInputValueChanged()
        {
            var timeline = CreateTimeline();
            timeline.Duration = Duration;
            // A null BeginTime would keep the timeline from ever starting: unset, it starts at once.
            if (BeginTime.HasValue)
                timeline.BeginTime = BeginTime;
            Storyboard.SetTarget(timeline, this);
            Storyboard.SetTargetProperty(timeline, new PropertyPath(OutputValueDependencyProperty));

            // Begin hands off from the running storyboard, so the output moves on from where it is.
            storyboard = new Storyboard();
            storyboard.Children.Add(timeline);
            storyboard.Begin();
        }

        protected void OnOutputValueChanged()
        {
            var input = GetValue(InputValueDependencyProperty);
            if (storyboard == null || !Equals(GetValue(OutputValueDependencyProperty), input))
                return;
            var finished = storyboard;
            storyboard = null;
            SetValue(OutputValueDependencyProperty, input);
            finished.Stop();
        }
    }
}
