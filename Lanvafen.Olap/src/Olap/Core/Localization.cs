/*
 * Gives the OLAP core's display strings. Each is looked up by its key through one ResourceManager,
 * which is created on first use. The lookup uses the culture set through Culture or, while that is
 * null, the current UI culture.
 */
namespace Lanvafen.Olap.Core
{
    /// <summary>
    /// The strings of the OLAP core, from the resource Localization.resx beside this class.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Created on the first read of ResourceManager, then kept for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Localization()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must be the embedded resource's full name, or lookups throw
                    // MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("Lanvafen.Olap.Core.Localization", typeof(Localization).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            // The field is static, so a new culture applies to every later lookup by any caller.
            set { resourceCulture = value; }
        }

        public static string ExcelExportError
        {
            // Read anew on each access, so a changed Culture takes effect at once; a key the
            // resources lack gives null.
            get { return ResourceManager.GetString("ExcelExportError", resourceCulture); }
        }

        public static string LanvafenDesktopService_ExcelExport
        {
            get { return ResourceManager.GetString("LanvafenDesktopService_ExcelExport", resourceCulture); }
        }

        public static string LanvafenDesktopService_ExcelLayoutNotCreated
        {
            get { return ResourceManager.GetString("LanvafenDesktopService_ExcelLayoutNotCreated", resourceCulture); }
        }

        public static string LanvafenDesktopService_NotRunning
        {
            get { return ResourceManager.GetString("LanvafenDesktopService_NotRunning", resourceCulture); }
        }

        public static string MdxDesigner_ActiveFilters
        {
            get { return ResourceManager.GetString("MdxDesigner_ActiveFilters", resourceCulture); }
        }

        public static string QueryOutOfMemory
        {
            get { return ResourceManager.GetString("QueryOutOfMemory", resourceCulture); }
        }

        public static string VisualTotal
        {
            get { return ResourceManager.GetString("VisualTotal", resourceCulture); }
        }
    }
}
