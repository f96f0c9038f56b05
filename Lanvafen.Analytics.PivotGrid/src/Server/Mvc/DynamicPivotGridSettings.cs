/*
 * Top-level options passed to a DynamicPivotGridControl: identifiers, connection string, paths, a
 * locale that defaults to "en", and the page collection, which is created on first access and kept
 * afterwards.
 */
namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridSettings
    {
        private DynamicPivotGridPageCollection _pages;

        public DynamicPivotGridSettings()
        {
            Init();
        }

        private void Init()
        {
            Locale = "en";
        }

        public string Id { get; set; }
        public string ConnectionString { get; set; }
        public string Locale { get; set; }
        public string DefaultPageId { get; set; }
        public string ApplicationUrl { get; set; }
        public string TemplatesPath { get; set; }
        public DynamicPivotGridPageCollection Pages { get { return _pages ?? (_pages = new DynamicPivotGridPageCollection()); } }
    }
}
