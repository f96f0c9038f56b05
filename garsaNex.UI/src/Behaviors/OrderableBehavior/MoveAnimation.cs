/*
 * Moves a BaseSite's RenderOffset toward its Offset. It listens for "Offset" changes and restarts
 * a Storyboard that animates the private InertialOffset dependency property. That property's
 * change callback copies every value into the site's RenderOffset. Setting or clearing the
 * storyboard calls the site's OnIsAnimatedChanged. On completion, InertialOffset snaps to Offset
 * and Completed fires, which BaseSite uses for deferred disposal. When the site disables
 * animation, offset changes are applied immediately.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors.OrderableBehavior
{
    public class MoveAnimation : DependencyObject, IDisposable
    {
        private readonly BaseSite BaseSite;
        private Storyboard currentStoryboard;

        public MoveAnimation(BaseSite baseSite)
        {
            BaseSite = baseSite;
            InertialOffset = baseSite.Offset;
            baseSite.PropertyChanged += OnSitePropertyChanged;
        }

        private double InertialOffset
        {
            get { return (double)GetValue(InertialOffsetProperty); }
            set { SetValue(InertialOffsetProperty, value); }
        }

        private Storyboard CurrentStoryboard {
            get
            {
                return currentStoryboard;
            }
            set
            {
                currentStoryboard = value;
                BaseSite.OnIsAnimatedChanged();
            }
        }
        
        public bool IsAnimated { get { return CurrentStoryboard != null; } }

        public static Duration GetAnimationDuration(double from, double to)
        {
            // Allows 1.5 ms per unit of distance; for example, 0 to 200 lasts 300 ms, and equal
            // values give zero duration.
            return new Duration(TimeSpan.FromMilliseconds(1.5 * Math.Abs(from - to)));
        }

        public void StartAnimation()
        {
            // No From is set, so the animation starts from InertialOffset's current value. After
            // StopAnimation, that value is the captured intermediate position, so a restart
            // continues smoothly.
            var animation = new DoubleAnimation
                                {
                                    Duration = GetAnimationDuration(BaseSite.Offset, BaseSite.RenderOffset),
                                    To = BaseSite.Offset,
                                    FillBehavior = FillBehavior.HoldEnd
                                };

            var storyboard = new Storyboard { Duration = GetAnimationDuration(BaseSite.Offset, BaseSite.RenderOffset) };
            // Assigning through the property notifies the site before the storyboard begins.
            CurrentStoryboard = storyboard;

            CurrentStoryboard.Children.Add(animation);
            CurrentStoryboard.Completed += OnAnimationClockOnCompleted;
            Storyboard.SetTarget(CurrentStoryboard, this);
            Storyboard.SetTargetProperty(CurrentStoryboard, new PropertyPath(InertialOffsetProperty));
            CurrentStoryboard.Begin();
            OnStarted();
        }

        public void StopAnimation()
        {
            if (CurrentStoryboard == null)
                return;
            // Stop() removes the animated value, which would drop InertialOffset back to its base
            // value. Capturing and reassigning it keeps the element where it was. Completed is
            // unhooked first so a stop is not reported as completion.
            var offset = InertialOffset;
            CurrentStoryboard.Completed -= OnAnimationClockOnCompleted;
            CurrentStoryboard.Stop();
            InertialOffset = offset;
            CurrentStoryboard = null;
        }

        protected void OnOffsetChanged()
        {
            if (!BaseSite.IsAnimationEnabled)
            {
                // With animation disabled, the callback pushes Offset straight into RenderOffset.
                InertialOffset = BaseSite.Offset;
                return;
            }
            // If the rendered offset is already within 0.01 of the target, no animation is
            // started.
            if (Math.Abs(BaseSite.RenderOffset - BaseSite.Offset) < 0.01)
                return;
            StopAnimation();
            StartAnimation();
        }

        private static void OnInertialOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var animation = (MoveAnimation)d;
            animation.BaseSite.RenderOffset = animation.InertialOffset;
        }

        private void OnAnimationClockOnCompleted(object o, EventArgs e)
        {
            // Snaps to the exact Offset. The storyboard is cleared before Completed is raised, so
            // handlers see IsAnimated as false.
            InertialOffset = BaseSite.Offset;
            CurrentStoryboard = null;
            OnCompleted();
        }

        protected virtual void OnCompleted()
        {
            var handler = Completed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void OnStarted()
        {
            var handler = Started;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler Completed;
        public event EventHandler Started;

        #region InertialOffsetProperty

        /// <summary>
        /// Private, and present so a Storyboard can target it; it defaults to 0.
        /// </summary>
        private static readonly DependencyProperty InertialOffsetProperty =
            DependencyPropertyManager.Register("InertialOffset", typeof(double), typeof(MoveAnimation),
                                               new PropertyMetadata(0d, OnInertialOffsetChanged));

        #endregion

        #region IDisposable Members

        private void OnSitePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Offset")
                OnOffsetChanged();
        }

        /// <summary>
        /// Stops any running storyboard without raising Completed, then stops listening to the
        /// site.
        /// </summary>
        public void Dispose()
        {
            StopAnimation();
            BaseSite.PropertyChanged -= OnSitePropertyChanged;
        }

        #endregion
    }
}
