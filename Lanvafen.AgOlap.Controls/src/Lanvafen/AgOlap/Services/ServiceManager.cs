using System.Configuration;

namespace Lanvafen.AgOlap.Services
{
    /// <summary>
    /// Where the site that serves the client controls lives. BaseAddress is the site's root, ending
    /// in a slash, to which a handler's name is appended: the appSettings value
    /// "ServiceManager.BaseAddress" of the host's config, else the site on 127.0.0.1:16356.
    /// </summary>
    public static class ServiceManager
    {
        private const string BaseAddressSetting = "ServiceManager.BaseAddress";

        private const string DefaultBaseAddress = "http://127.0.0.1:16356/";

        public static string BaseAddress
        {
            get { return ConfigurationManager.AppSettings[BaseAddressSetting] ?? DefaultBaseAddress; }
        }
    }
}
