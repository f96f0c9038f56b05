using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// A border thickness whose sides show only where the mask is on: ActualThickness is Thickness with the
    /// sides that are off set to 0, and it is reported changed whenever a side or Thickness changes.
    /// </summary>
    public class MaskBorderThickness : MaskThickness
    {
        private Thickness thickness;

        public Thickness Thickness
        {
            get { return thickness; }
            set
            {
                if (thickness == value)
                    return;
                thickness = value;
                OnPropertyChanged("Thickness");
            }
        }

        public Thickness ActualThickness
        {
            get
            {
                return new Thickness(Left ? thickness.Left : 0, Top ? thickness.Top : 0,
                    Right ? thickness.Right : 0, Bottom ? thickness.Bottom : 0);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            base.OnPropertyChanged("ActualThickness");
        }
    }
}
