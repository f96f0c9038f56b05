using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// A style of garsaNex setters on top of another one; GetNativeStyle turns it into a WPF style that
    /// applies those setters through StyleEx.
    /// </summary>
    public class Style
    {
        private readonly System.Windows.Style nativeStyle;

        public Style()
        {
            Setters = new SetterCollection();
        }

        /// <summary>
        /// Stands for a WPF style as it is.
        /// </summary>
        internal Style(System.Windows.Style nativeStyle)
            : this()
        {
            this.nativeStyle = nativeStyle;
        }

        public Style BasedOn { get; set; }

        public SetterCollection Setters { get; private set; }

        /// <summary>
        /// A new WPF style based on the native style of BasedOn (and for its target type) that carries copies
        /// of the setters; null for a null style.
        /// </summary>
        public static System.Windows.Style GetNativeStyle(Style style)
        {
            if (style == null)
                return null;
            if (style.nativeStyle != null)
                return style.nativeStyle;

            var basedOn = GetNativeStyle(style.BasedOn);
            var result = new System.Windows.Style(basedOn == null ? typeof(System.Windows.FrameworkElement) : basedOn.TargetType, basedOn);
            var setters = StyleEx.GetSetters(result);
            foreach (var setter in style.Setters)
                setters.Add(setter.DeepClone());
            return result;
        }
    }
}
