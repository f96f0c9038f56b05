using System;
using System.Windows.Controls;

namespace garsaNex.UI.Panels
{
    /// <summary>
    /// The scroll state of a panel along one axis, in the panel's own units: Extent is what there
    /// is to show, Viewport what shows at once and Offset where the view starts, kept between 0
    /// and Extent - Viewport. Between Suspend and Resume no event is raised; Resume raises
    /// ScrollInfoUpdated once if Extent, Viewport or CanScroll changed meanwhile, then OffsetChanged
    /// if Offset ends elsewhere than where it was at Suspend.
    /// </summary>
    public class OrientedScrollView
    {
        private readonly Orientation _orientation;
        private double _offset;
        private double _extent;
        private double _viewport;
        private bool _canScroll;
        private int _suspendCount;
        private bool _scrollInfoChanged;
        private double _suspendedOffset;

        public OrientedScrollView(Orientation orientation)
        {
            _orientation = orientation;
        }

        /// <summary>
        /// Occurs when Offset changes.
        /// </summary>
        public event EventHandler OffsetChanged;

        /// <summary>
        /// Occurs when Extent, Viewport or CanScroll changes.
        /// </summary>
        public event EventHandler ScrollInfoUpdated;

        public Orientation Orientation
        {
            get { return _orientation; }
        }

        public bool CanScroll
        {
            get { return _canScroll; }
            set
            {
                if (_canScroll == value)
                    return;

                _canScroll = value;
                OnScrollInfoChanged();
            }
        }

        public double Offset
        {
            get { return _offset; }
            set
            {
                double offset = Math.Max(0.0, Math.Min(value, _extent - _viewport));
                if (_offset == offset)
                    return;

                _offset = offset;
                if (_suspendCount == 0)
                    RaiseOffsetChanged();
            }
        }

        /// <summary>
        /// Setting it brings Offset back into range.
        /// </summary>
        public double Extent
        {
            get { return _extent; }
            set
            {
                if (_extent == value)
                    return;

                _extent = value;
                Offset = _offset;
                OnScrollInfoChanged();
            }
        }

        /// <summary>
        /// Setting it brings Offset back into range.
        /// </summary>
        public double Viewport
        {
            get { return _viewport; }
            set
            {
                if (_viewport == value)
                    return;

                _viewport = value;
                Offset = _offset;
                OnScrollInfoChanged();
            }
        }

        /// <summary>
        /// Holds back the events until the matching Resume; calls may nest.
        /// </summary>
        public void Suspend()
        {
            if (_suspendCount++ == 0)
                _suspendedOffset = _offset;
        }

        public void Resume()
        {
            if (_suspendCount == 0 || --_suspendCount > 0)
                return;

            if (_scrollInfoChanged)
            {
                _scrollInfoChanged = false;
                RaiseScrollInfoUpdated();
            }

            if (_offset != _suspendedOffset)
                RaiseOffsetChanged();
        }

        private void OnScrollInfoChanged()
        {
            if (_suspendCount > 0)
                _scrollInfoChanged = true;
            else
                RaiseScrollInfoUpdated();
        }

        private void RaiseOffsetChanged()
        {
            var handler = OffsetChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseScrollInfoUpdated()
        {
            var handler = ScrollInfoUpdated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
