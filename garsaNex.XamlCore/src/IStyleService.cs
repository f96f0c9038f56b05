using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Describes a service that can apply a predefined style or defines custom styles for
    /// FrameworkElement objects.
    /// </summary>
    public interface IStyleService
    {
        /// <summary>
        /// Attaches the service to a FrameworkElement.
        /// </summary>
        /// <param name="fre">FrameworkElement instance to attach.</param>
        void Attach(FrameworkElement fre);

        /// <summary>
        /// Detaches the service from a FrameworkElement.
        /// </summary>
        /// <param name="fre">FrameworkElement instance to detach.</param>
        void Detach(FrameworkElement fre);
    }
}
