/*
 * Lazily creates one shared ControlLocalization on the first read of Localization and returns that
 * instance on every later read.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class LocalizationHolder
    {
        private static ControlLocalization _localization;

        public static ControlLocalization Localization
        {
            get
            {
                return _localization ?? (_localization = new ControlLocalization());
            }

        }
    }
}
