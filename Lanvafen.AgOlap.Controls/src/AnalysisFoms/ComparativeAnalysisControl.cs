/*
 * Collects the inputs for a comparative analysis layout and passes them all to
 * StandardFormBuilder.BuildComparativeAnalysisLayout: a measure, member-set settings, basis and
 * slice areas of hierarchies or levels, and three enum choices. Initialize stores the cube
 * metadata, hands it to the child controls, fills the combo boxes and gives both area lists the
 * connection; Build dereferences that state, so Initialize has to run first. The two add buttons
 * open a modal tree of the cube's dimensions, hierarchies and levels. When that dialog closes with
 * OK, the selected hierarchy or level is wrapped in an ItemControl and added to the basis or slice
 * list.
 */
namespace Lanvafen.AgOlap.Controls.AnalysisFoms
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Lanvafen.AgOlap.Controls.Choices;
    using Lanvafen.AgOlap.Controls.General;
    using Lanvafen.AgOlap.Controls.MdxDesigner;
    using Lanvafen.AgOlap.Controls.MdxDesigner.Filters;
    using Lanvafen.Olap.Core.Managers;
    using Lanvafen.Olap.Core.Metadata;
    using garsaNex.UI;
    using Localization = Lanvafen.AgOlap.Localization;

    public partial class ComparativeAnalysisControl : UserControl
    {
        public ComparativeAnalysisControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set by Initialize. While it is null, both add buttons return without opening a dialog,
        /// and Build would fail on it.
        /// </summary>
        public CubeDefInfo CubeInfo { get; set; }

        /// <summary>
        /// The same cube metadata goes to the measure choice, the analysis settings and both area
        /// lists, but only the area lists get the connection string. They later give it to their
        /// filter builders' member choice.
        /// </summary>
        public void Initialize(CubeDefInfo info, string connection)
        {
            this.CubeInfo = info;
            this.MeasureChoiceControl.CubeInfo = info;
            this.AnalysisControl.Initialize(info);
            this.InitializeConboBoxs();
            this.BasisAreaContainer.Initialize(connection, info);
            this.SliceAreaContainer.Initialize(connection, info);
        }

        #region InitializeConboBoxs
        /// <summary>
        /// The combo boxes are cleared first, so calling Initialize again does not duplicate their
        /// entries, and then show their first entries. Each entry carries its enum value in Data,
        /// and Build reads the choice from Data rather than from the list position.
        /// </summary>
        private void InitializeConboBoxs()
        {
            this.ItemsComboBox.Items.Clear();
            this.DynamicsComboBox.Items.Clear();
            this.SelectByComboBox.Items.Clear();
            this.ItemsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectedItems>(StandardFormBuilder.SelectedItems.All)
            {
                Text = Localization.StandardFormBuilder_SelectedItemsAll
            });
            this.ItemsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectedItems>(StandardFormBuilder.SelectedItems.Const)
            {
                Text = Localization.StandardFormBuilder_SelectedItemsConstant
            });
            this.ItemsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectedItems>(StandardFormBuilder.SelectedItems.New)
            {
                Text = Localization.StandardFormBuilder_SelectedItemsNew
            });
            this.ItemsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectedItems>(StandardFormBuilder.SelectedItems.Lost)
            {
                Text = Localization.StandardFormBuilder_SelectedItemsLost
            });
            // The "all" entry of the dynamics box uses the same localized caption as the "all"
            // entry of the items box.
            this.DynamicsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.Dynamics>(StandardFormBuilder.Dynamics.All)
            {
                Text = Localization.StandardFormBuilder_SelectedItemsAll
            });
            this.DynamicsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.Dynamics>(StandardFormBuilder.Dynamics.Positive)
            {
                Text = Localization.StandardFormBuilder_DynamicsPositive
            });
            this.DynamicsComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.Dynamics>(StandardFormBuilder.Dynamics.Negative)
            {
                Text = Localization.StandardFormBuilder_DynamicsNegative
            });
            this.SelectByComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectBy>(StandardFormBuilder.SelectBy.Basis)
            {
                Text = Localization.StandardFormBuilder_SelectByBasis
            });
            this.SelectByComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectBy>(StandardFormBuilder.SelectBy.Slice)
            {
                Text = Localization.StandardFormBuilder_SelectBySlice
            });
            this.SelectByComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectBy>(StandardFormBuilder.SelectBy.Deviation)
            {
                Text = Localization.StandardFormBuilder_SelectByDeviation
            });
            this.SelectByComboBox.Items.Add(new AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectBy>(StandardFormBuilder.SelectBy.DeviationPercent)
            {
                Text = Localization.StandardFormBuilder_SelectByDeviationPercent
            });
            // Index 0 makes the defaults SelectedItems.All, Dynamics.All and SelectBy.Basis, the
            // first entry added to each box.
            this.ItemsComboBox.SelectedIndex = 0;
            this.DynamicsComboBox.SelectedIndex = 0;
            this.SelectByComboBox.SelectedIndex = 0;
        }
        #endregion

        /// <summary>
        /// Each of the three combo boxes has a selection from Initialize on, and the selected item
        /// is cast and its Data read directly. MemberCount goes through
        /// Convert.ToInt32, so its value must convert to an int.
        /// </summary>
        public Lanvafen.Olap.Core.Wrappers.MdxLayoutWrapper Build()
        {
            // The measure is looked up by the unique name currently chosen in the measure control,
            // and it is passed on as returned.
            var mi = this.CubeInfo.GetMeasure(this.MeasureChoiceControl.SelectedUniqueName);

            // A new wrapper is created on every call, so two calls never fill the same layout
            // object.
            var analysisWrapper = new Lanvafen.Olap.Core.Wrappers.MdxLayoutWrapper();
            // Each area contributes only items whose filter dialog has been opened at least once.
            // GetFilteredWrappers skips items with no FilteredItemControl.
            return
                StandardFormBuilder.BuildComparativeAnalysisLayout(
                analysisWrapper,
                    mi,
                    this.AnalysisControl.MemberSet,
                    System.Convert.ToInt32(this.AnalysisControl.MemberCount),
                    this.AnalysisControl.SubsetType,
                    this.AnalysisControl.GetItemSortBy(),
                    this.AnalysisControl.SortType,
                    this.BasisAreaContainer.GetFilteredWrappers(),
                    this.SliceAreaContainer.GetFilteredWrappers(),
                    ((AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectedItems>)this.ItemsComboBox.SelectedItem).Data,
                    ((AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.Dynamics>)this.DynamicsComboBox.SelectedItem).Data,
                    ((AgOlap.Controls.Combo.ComboBoxItemData<StandardFormBuilder.SelectBy>)this.SelectByComboBox.SelectedItem).Data);
        }

        /// <summary>
        /// Opens a modal chooser for a basis item. The result is handled in
        /// ShowAddingNewBasisItemsDialogClosed, not after ShowDialog returns.
        /// </summary>
        private void AddBasisButton_OnClick(object sender, RoutedEventArgs e)
        {
            var view = new TreeView();
            if (this.CubeInfo != null)
            {
                // Fills the new TreeView with dimensions, hierarchies and levels of the cube.
                // Members are not included.
                CubeBrowserBuilder.Build<TreeViewItem>(
                    this.CubeInfo,
                    new TreeViewItemCubeBrowserBuilderEx(view),
                    DataType.Dimension | DataType.Hierarchy | DataType.Level);
            }
            else
            {
                return;
            }

            var newPopup = new FloatingDialog
            {
                Title = Localization.AnalysisForms_BasisChoiceTitle,
                MinHeight = 400,
                MinWidth = 300,
                Height = 400,
                Width = 500,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Buttons = FloatingDialogButtons.OkCancel,
                Content = view
            };

            var win = LanvafenWindowUtils.InitWindow(newPopup, this);
            // Subscribed before ShowDialog so the handler is attached when the dialog closes.
            win.Closed += ShowAddingNewBasisItemsDialogClosed;
            win.ShowDialog();
        }

        /// <summary>
        /// An item is added only when the dialog closed with OK and the tree has a selected
        /// OlapTreeViewItem. A selected dimension reaches Add, which ignores it.
        /// </summary>
        private void ShowAddingNewBasisItemsDialogClosed(object sender, System.EventArgs eventArgs)
        {
            var wnd = (FloatingDialog)sender;
            if (wnd.FloatingDialogResult != FloatingDialogResult.Ok)
            {
                return;
            }

            // The selection may be null or a node of another type, and both cases add nothing.
            var tv = ((TreeView)wnd.Content).SelectedItem as OlapTreeViewItem;
            if (tv == null)
            {
                return;
            }

            this.Add(tv.OlapInfo, this.BasisAreaContainer);
        }

        /// <summary>
        /// Only HierarchyInfo and LevelInfo produce an entry, with the icon and caption of that
        /// object. Each call adds a new ItemControl, even when the same hierarchy or level is
        /// already in the list.
        /// </summary>
        private void Add(InfoBase info, ItemsList control)
        {
            var hInfo = info as HierarchyInfo;
            var lInfo = info as LevelInfo;
            if (hInfo != null)
            {
                control.AddItem(new ItemControl(OlapInfoIconHelper.GetIcon(hInfo), hInfo.Caption, hInfo));
            }
            else if (lInfo != null)
            {
                control.AddItem(new ItemControl(OlapInfoIconHelper.GetIcon(lInfo), lInfo.Caption, lInfo));
            }
        }

        /// <summary>
        /// Same chooser as the basis button, with the slice title. Its OK result goes to
        /// SliceAreaContainer instead.
        /// </summary>
        private void AddSliceButton_OnClick(object sender, RoutedEventArgs e)
        {
            var view = new TreeView();
            if (this.CubeInfo != null)
            {
                CubeBrowserBuilder.Build<TreeViewItem>(
                    this.CubeInfo,
                    new TreeViewItemCubeBrowserBuilderEx(view),
                    DataType.Dimension | DataType.Hierarchy | DataType.Level);
            }
            else
            {
                return;
            }

            var newPopup = new FloatingDialog
            {
                Title = Localization.AnalysisForms_SliceChoiceTitle,
                MinHeight = 400,
                MinWidth = 300,
                Height = 400,
                Width = 500,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Buttons = FloatingDialogButtons.OkCancel,
                Content = view
            };

            var win = LanvafenWindowUtils.InitWindow(newPopup, this);
            win.Closed += ShowAddingNewSliceItemsDialogClosed;
            win.ShowDialog();
        }

        /// <summary>
        /// Mirrors ShowAddingNewBasisItemsDialogClosed and adds the chosen hierarchy or level to
        /// the slice list.
        /// </summary>
        private void ShowAddingNewSliceItemsDialogClosed(object sender, System.EventArgs eventArgs)
        {
            var wnd = (FloatingDialog)sender;
            if (wnd.FloatingDialogResult != FloatingDialogResult.Ok)
            {
                return;
            }

            var tv = ((TreeView)wnd.Content).SelectedItem as OlapTreeViewItem;
            if (tv == null)
            {
                return;
            }

            this.Add(tv.OlapInfo, this.SliceAreaContainer);
        }
    }
}
