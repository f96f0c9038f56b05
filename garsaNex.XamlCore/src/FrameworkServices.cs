using garsaNex.XamlCore.Input;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// The implementations behind the framework's static facades.
    /// </summary>
    internal static class FrameworkServices
    {
        /// <summary>
        /// The application-wide mouse tracking that xmMouse forwards to.
        /// </summary>
        internal static IMouseServiceImpl MouseServiceImpl
        {
            get { return MouseServiceImplSilverlight.Instance; }
        }
    }
}
