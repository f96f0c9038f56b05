/*
 * Keeps one on/off flag for each side of a thickness. Each side's setter goes through SetSide,
 * which stores the value and raises PropertyChanged only when the value really changes.
 * OnPropertyChanged is virtual, so a subclass can raise more names on each change;
 * MaskBorderThickness uses this to raise ActualThickness as well.
 */
using System.ComponentModel;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Which of the four sides of a thickness are in use; each change is reported through PropertyChanged.
    /// </summary>
    public class MaskThickness : INotifyPropertyChanged
    {
        private bool left;
        private bool top;
        private bool right;
        private bool bottom;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Left
        {
            get { return left; }
            set { SetSide(ref left, value, "Left"); }
        }

        public bool Top
        {
            get { return top; }
            set { SetSide(ref top, value, "Top"); }
        }

        public bool Right
        {
            get { return right; }
            set { SetSide(ref right, value, "Right"); }
        }

        public bool Bottom
        {
            get { return bottom; }
            set { SetSide(ref bottom, value, "Bottom"); }
        }

        /// <summary>
        /// Turns every side off.
        /// </summary>
        public void DisableAll()
        {
            // Each assignment goes through its own setter, so only the sides that were on raise a
            // change; a mask already all off raises nothing.
            Left = Top = Right = Bottom = false;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Example: with Left already true, setting Left to true again returns here without storing
        /// or raising.
        /// </summary>
        private void SetSide(ref bool side, bool value, string propertyName)
        {
            if (side == value)
                return;
            side = value;
            OnPropertyChanged(propertyName);
        }
    }
}
