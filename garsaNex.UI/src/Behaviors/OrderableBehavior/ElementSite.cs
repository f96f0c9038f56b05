/*
 * Describes one element's slot along a single axis as an offset and a length, with hit-testing
 * against that span and change notification when the offset moves. The Orientation given at
 * construction picks which coordinate of a Point is read or written as the offset.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.Behaviors.OrderableBehavior
{
    public class ElementSite : INotifyPropertyChanged
    {
        private readonly Orientation orientation;
        private double offset;
        private double size;

        /// <summary>
        /// The offset is stored in the field directly, so construction raises no PropertyChanged;
        /// Size can only be set here.
        /// </summary>
        public ElementSite(double offset, double size, Orientation orientation, OrderAdvisor advisor)
        {
            this.offset = offset;
            this.orientation = orientation;
            this.Size = size;
            Advisor = advisor;
        }

        #region public bool CanChangeOrder { get; }
        /// <summary>
        /// Returns true here; derived classes may override it.
        /// </summary>
        public virtual bool CanChangeOrder
        {
            get { return true; }
        }
        #endregion

        #region public double Offset
        /// <summary>
        /// Raises PropertyChanged for "Offset" on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public double Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                OnOffsetChanged();
            }
        }
        #endregion

        #region public Orientation Orientation { get; }
        public Orientation Orientation
        {
            get { return orientation; }
        }
        #endregion

        #region public Point Position
        /// <summary>
        /// Vertical maps the offset to X and any other orientation maps it to Y. The other
        /// coordinate reads as 0 and is ignored on set, and setting goes through Offset, so it
        /// raises the same notification.
        /// </summary>
        public Point Position
        {
            get { return orientation == Orientation.Vertical ? new Point(offset, 0) : new Point(0, offset); }
            set { this.Offset = this.orientation == Orientation.Vertical ? value.X : value.Y; }
        }
        #endregion

        #region public double Size
        public double Size
        {
            get { return size; }
            private set { size = value; }
        }
        #endregion

        #region public OrderAdvisor Advisor { get; set; }
        public OrderAdvisor Advisor
        {
            get;
            private set;
        }
        #endregion

        #region public bool Contains(double coor)
        /// <summary>
        /// The span is half-open: with offset 10 and size 5, 10 and 14.9 are inside but 15 is not.
        /// A size of 0 or less contains nothing.
        /// </summary>
        public bool Contains(double coor)
        {
            return coor >= this.offset && coor < (this.offset + this.size);
        }
        #endregion

        #region public bool Contains(Point point)
        /// <summary>
        /// Projects the point onto the axis the same way Position does before testing.
        /// </summary>
        public bool Contains(Point point)
        {
            return Contains(this.orientation == Orientation.Vertical ? point.X : point.Y);
        }
        #endregion

        #region protected virtual void OnOffsetChanged()
        protected virtual void OnOffsetChanged()
        {
            OnPropertyChanged("Offset");
        }
        #endregion

        #region protected virtual void OnPropertyChanged(string propertyName)
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region public event PropertyChangedEventHandler PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
