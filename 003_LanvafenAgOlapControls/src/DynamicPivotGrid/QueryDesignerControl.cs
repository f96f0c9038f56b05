using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    /// <summary>
    /// The query designer: the cube browser on the left, attached to the designer's areas on the
    /// right, so that the cube's objects are dragged from one into the other. Its query comes from
    /// Designer.
    /// </summary>
    public class QueryDesignerControl : AgControlBase
    {
        public QueryDesignerControl()
        {
            CubeBrowser = new CubeBrowserCtrl();
            Designer = new PivotAreasQueryDesignerControl();
            Designer.AttachCubeBrowser(CubeBrowser);

            var root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var splitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Stretch, IsTabStop = false };
            Grid.SetColumn(splitter, 1);
            Grid.SetColumn(Designer, 2);
            root.Children.Add(CubeBrowser);
            root.Children.Add(splitter);
            root.Children.Add(Designer);
            Content = root;
        }

        public CubeBrowserCtrl CubeBrowser { get; private set; }

        public PivotAreasQueryDesignerControl Designer { get; private set; }

        /// <summary>
        /// The cube that the browser shows and the designer queries.
        /// </summary>
        public CubeDefInfo Cube
        {
            get { return Designer.Cube; }
            set
            {
                Designer.Cube = value;
                CubeBrowser.CubeInfo = value;
            }
        }

        public override void Dispose(bool disposing)
        {
            Designer.DetachCubeBrowser(CubeBrowser);
            Designer.Dispose();
            base.Dispose(disposing);
        }
    }
}
