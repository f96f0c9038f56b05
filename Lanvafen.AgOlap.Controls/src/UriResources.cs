/*
 * Hands out the controls' images from one shared bitmap loaded from a pack URI in this assembly.
 * GetImage and every property of the nested Images class go through the Placeholder getter and
 * return the same cached instance. The first read creates and freezes the bitmap, and later reads
 * return the stored field.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// The controls' icons. The product's icon files are not part of this source: every icon, named
    /// or loaded by path, is the blank 16x16 placeholder src/Images/Blank16.png of this assembly.
    /// </summary>
    public static class UriResources
    {
        /// <summary>
        /// Null until Placeholder is first read. After that it holds the one frozen image that
        /// every member returns.
        /// </summary>
        private static ImageSource _placeholder;

        /// <summary>
        /// The placeholder image, loaded once and frozen, so all controls can share it.
        /// </summary>
        private static ImageSource Placeholder
        {
            get
            {
                // The load runs only on the first read. Each later call returns the cached
                // instance, so all callers get the same object reference.
                if (_placeholder == null)
                {
                    // A pack URI with application:,,, followed by an assembly name and ;component
                    // resolves a resource compiled into that named assembly. The image therefore
                    // loads from Lanvafen.AgOlap.Controls whichever assembly makes the call.
                    var image = new BitmapImage(new Uri("pack://application:,,,/Lanvafen.AgOlap.Controls;component/src/Images/Blank16.png"));
                    // Freezing makes the bitmap read-only, which lets many elements share it and
                    // lets threads other than the creating one use it. Any later attempt to modify
                    // it throws.
                    image.Freeze();
                    // The field is set only after the freeze, so any stored image is already
                    // frozen.
                    _placeholder = image;
                }
                return _placeholder;
            }
        }

        /// <summary>
        /// The image at a resource path such as "/lanvafen.olap;component/Controls/Images/Add_Folder.png":
        /// the placeholder, which stands for the icon files this source lacks.
        /// </summary>
        public static ImageSource GetImage(string uri)
        {
            return Placeholder;
        }

        /// <summary>
        /// The named icons; each is the placeholder.
        /// </summary>
        public static class Images
        {
            /// <summary>
            /// Each property reads Placeholder at call time instead of holding its own field, so
            /// whichever of them is read first triggers the load.
            /// </summary>
            public static ImageSource CancelFilter16 { get { return Placeholder; } }
            public static ImageSource ChangeFilter16 { get { return Placeholder; } }
            public static ImageSource ColumnsArea16 { get { return Placeholder; } }
            public static ImageSource CustomMeasure16 { get { return Placeholder; } }
            public static ImageSource CustomNamedSet16 { get { return Placeholder; } }
            public static ImageSource DataArea16 { get { return Placeholder; } }
            public static ImageSource Edit16 { get { return Placeholder; } }
            public static ImageSource File16 { get { return Placeholder; } }
            public static ImageSource FileError16 { get { return Placeholder; } }
            public static ImageSource FileExport16 { get { return Placeholder; } }
            public static ImageSource FileExtension16 { get { return Placeholder; } }
            public static ImageSource FileImport16 { get { return Placeholder; } }
            public static ImageSource FilesList { get { return Placeholder; } }
            public static ImageSource FiltersArea16 { get { return Placeholder; } }
            public static ImageSource Folder16 { get { return Placeholder; } }
            public static ImageSource GridLayoutSetting16 { get { return Placeholder; } }
            public static ImageSource Kpi16 { get { return Placeholder; } }
            public static ImageSource KpiGoal16 { get { return Placeholder; } }
            public static ImageSource KpiStatus16 { get { return Placeholder; } }
            public static ImageSource KpiTrend16 { get { return Placeholder; } }
            public static ImageSource KpiValue16 { get { return Placeholder; } }
            public static ImageSource Level_01_16 { get { return Placeholder; } }
            public static ImageSource Level_All_16 { get { return Placeholder; } }
            public static ImageSource Measure16 { get { return Placeholder; } }
            public static ImageSource MeasureCalc16 { get { return Placeholder; } }
            public static ImageSource MeasuresFolder16 { get { return Placeholder; } }
            public static ImageSource MoveFileToFolder16 { get { return Placeholder; } }
            public static ImageSource NamedSet16 { get { return Placeholder; } }
            public static ImageSource New16 { get { return Placeholder; } }
            public static ImageSource Properties16 { get { return Placeholder; } }
            public static ImageSource Refresh16 { get { return Placeholder; } }
            public static ImageSource RemoveCross16 { get { return Placeholder; } }
            public static ImageSource RowsArea16 { get { return Placeholder; } }
            public static ImageSource SortAZ16 { get { return Placeholder; } }
            public static ImageSource SortZA16 { get { return Placeholder; } }
        }
    }
}
