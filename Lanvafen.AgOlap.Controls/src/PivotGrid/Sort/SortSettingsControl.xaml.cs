/*
 * Lets the user edit pivot grid sort settings for the column area and the row area separately,
 * each as none, by member property, or by value against a tuple plus a measure. Initialize loads a
 * SortSettingsControlInfo into the property lists and tuple grids and checks the matching radio
 * buttons. GetSortDetails reads the radio buttons and lists back into a new PivotGridSortDetails.
 * The radio button handlers enable the detail tab for the chosen mode and bring it to the front.
 * Picking a member or measure for a tuple row opens a choice dialog that is built once per
 * hierarchy, cached, given a data loader through the GetOlapDataLoader event, and whose OK handler
 * writes the choice into the selected row of the grid that opened it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.ValueCopy;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Sort
{
    public partial class SortSettingsControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Handed to each choice dialog only when that dialog is first created, so a value assigned
        /// after a dialog is cached does not reach that dialog.
        /// </summary>
        public ILogService LogManager;

        #endregion

        #region Events

        /// <summary>
        /// Raised once for each newly built choice dialog so the host can supply a loader; the
        /// loader is assigned only if a handler sets Handled on the args.
        /// </summary>
        public event EventHandler<GetIDataLoaderArgs> GetOlapDataLoader;

        private void Raise_GetOlapDataLoader(GetIDataLoaderArgs args)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, so a handler removed in between cannot cause a null reference.
            var copy = GetOlapDataLoader;
            if (copy != null)
            {
                copy(this, args);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Like ConnectionString, copied into a choice dialog only when that dialog is created, so
        /// both should be set before the first member or measure pick.
        /// </summary>
        public string CubeName = string.Empty;
        public string ConnectionString = string.Empty;
        #endregion

        #region Members

        /// <summary>
        /// Caches choice dialogs keyed by hierarchy unique name, with the measure dialog under
        /// "[Measures]". Each dialog and its loaded data is built once and then reused by both
        /// tuple grids.
        /// </summary>
        private readonly Dictionary<string, IChoiceDialog> m_ChoiceDialogs = new Dictionary<string, IChoiceDialog>();

        /// <summary>
        /// Set by Initialize and read later by the reset buttons to rebuild the tuple grids; it
        /// stays null until Initialize runs.
        /// </summary>
        private SortSettingsControlInfo m_Sort_Details = null;

        #endregion

        #region Constructors

        public SortSettingsControl()
        {
            InitializeComponent();

            // Each radio button wires the same handler to both Checked and Unchecked, so the
            // enabled state of the matching tab follows the button in both directions.
            rb_Columns_None.Checked += new RoutedEventHandler(rb_Columns_None_Checked);
            rb_Columns_None.Unchecked += new RoutedEventHandler(rb_Columns_None_Checked);

            rb_Columns_ByProperty.Checked += new RoutedEventHandler(rb_Columns_ByProperty_Checked);
            rb_Columns_ByProperty.Unchecked += new RoutedEventHandler(rb_Columns_ByProperty_Checked);

            rb_Columns_ByValue.Checked += new RoutedEventHandler(rb_Columns_ByValue_Checked);
            rb_Columns_ByValue.Unchecked += new RoutedEventHandler(rb_Columns_ByValue_Checked);


            rb_Rows_None.Checked += new RoutedEventHandler(rb_Rows_None_Checked);
            rb_Rows_None.Unchecked += new RoutedEventHandler(rb_Rows_None_Checked);

            rb_Rows_ByProperty.Checked += new RoutedEventHandler(rb_Rows_ByProperty_Checked);
            rb_Rows_ByProperty.Unchecked += new RoutedEventHandler(rb_Rows_ByProperty_Checked);

            rb_Rows_ByValue.Checked += new RoutedEventHandler(rb_Rows_ByValue_Checked);
            rb_Rows_ByValue.Unchecked += new RoutedEventHandler(rb_Rows_ByValue_Checked);

            // Both tuple grids share the same change and delete handlers, which tell the grids
            // apart through the sender.
            Columns_SortByValue.ChangeMemberButtonClick += new EventHandler<CustomEventArgs<TupleItem>>(SortByValue_ChangeMemberButtonClick);
            Rows_SortByValue.ChangeMemberButtonClick += new EventHandler<CustomEventArgs<TupleItem>>(SortByValue_ChangeMemberButtonClick);

            Columns_SortByValue.DeleteMemberButtonClick += new EventHandler<CustomEventArgs<TupleItem>>(SortByValue_DeleteMemberButtonClick);
            Rows_SortByValue.DeleteMemberButtonClick += new EventHandler<CustomEventArgs<TupleItem>>(SortByValue_DeleteMemberButtonClick);
       }

        #endregion

        #region ColumnsProperties

        private void rb_Columns_ByValue_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool and .Value throws when it is null, so these handlers
            // expect two-state radio buttons. The tab is selected only on check, which brings the
            // newly enabled details into view.
            this.Columns_SortByValue_TabItem.IsEnabled = rb_Columns_ByValue.IsChecked.Value;
            if (rb_Columns_ByValue.IsChecked.Value)
            {
                Columns_SortDetailsTabControl.SelectedItem = Columns_SortByValue_TabItem;
            }
        }

        private void rb_Columns_ByProperty_Checked(object sender, RoutedEventArgs e)
        {
            this.Columns_SortByProperty_TabItem.IsEnabled = rb_Columns_ByProperty.IsChecked.Value;
            if(rb_Columns_ByProperty.IsChecked.Value)
            {
                Columns_SortDetailsTabControl.SelectedItem = Columns_SortByProperty_TabItem;
            }
        }

        private void rb_Columns_None_Checked(object sender, RoutedEventArgs e)
        {
            // The None choice disables the whole details tab control rather than one tab, so both
            // detail tabs are unusable while it is checked.
            this.Columns_SortDetailsTabControl.IsEnabled = !rb_Columns_None.IsChecked.Value;
        }

        private void lbl_Columns_None_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the label beside a radio button checks that button, which in turn fires its
            // Checked handler.
            rb_Columns_None.IsChecked = true;
        }

        private void lbl_Columns_SortByProperty_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rb_Columns_ByProperty.IsChecked = true;
        }

        private void lbl_Columns_SortByValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rb_Columns_ByValue.IsChecked = true;
        }

        #endregion
                
        #region RowsProperties

        /// <summary>
        /// Same scheme as the columns area: the by-value tab is enabled while the button is checked
        /// and brought to the front when it becomes checked.
        /// </summary>
        private void rb_Rows_ByValue_Checked(object sender, RoutedEventArgs e)
        {
            this.Rows_SortByValue_TabItem.IsEnabled = rb_Rows_ByValue.IsChecked.Value;
            if (rb_Rows_ByValue.IsChecked.Value)
            {
                Rows_SortDetailsTabControl.SelectedItem = Rows_SortByValue_TabItem;
            }
        }

        private void rb_Rows_ByProperty_Checked(object sender, RoutedEventArgs e)
        {
            this.Rows_SortByProperty_TabItem.IsEnabled = rb_Rows_ByProperty.IsChecked.Value;
            if (rb_Rows_ByProperty.IsChecked.Value)
            {
                Rows_SortDetailsTabControl.SelectedItem = Rows_SortByProperty_TabItem;
            }
        }

        private void rb_Rows_None_Checked(object sender, RoutedEventArgs e)
        {
            // None disables the whole rows details tab control while it is checked.
            this.Rows_SortDetailsTabControl.IsEnabled = !rb_Rows_None.IsChecked.Value;
        }

        private void lbl_Rows_None_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rb_Rows_None.IsChecked = true;
        }

        private void lbl_Rows_SortByProperty_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rb_Rows_ByProperty.IsChecked = true;
        }

        private void lbl_Rows_SortByValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            rb_Rows_ByValue.IsChecked = true;
        }

        #endregion

        #region Handle ByValue

        /// <summary>
        /// Clearing acts on the currently selected row of the sender grid, not on the item carried
        /// in the event args, and blanks the member so the row keeps only its hierarchy.
        /// </summary>
        private void SortByValue_DeleteMemberButtonClick(object sender, CustomEventArgs<TupleItem> e)
        {
            SortByTupleDetailsControl control = sender as SortByTupleDetailsControl;
            if (control != null)
            {
                var item = control.RootDataGrid.SelectedItem as TupleItem;
                if (item != null)
                {
                    item.MemberCaption = string.Empty;
                    item.MemberUniqueName = string.Empty;
                }
            }
        }

        private void SortByValue_ChangeMemberButtonClick(object sender, CustomEventArgs<TupleItem> e)
        {
            // The [Measures] row opens the measure picker. Other hierarchies open a member picker.
            if (e.Args != null && e.Args.HierarchyUniqueName == "[Measures]")
            {
                MeasureChoiceDialog dlg = this.GetMeasureChoiceDialog() as MeasureChoiceDialog;
                if (dlg != null)
                {
                    // The sender grid is stored in Tag on every open because the dialog is cached
                    // and shared; the OK and Cancel handlers read Tag to know which grid to
                    // update.
                    dlg.Tag = sender as SortByTupleDetailsControl;
                    dlg.Show();
                }
            }
            else if (e.Args != null)
            {
                // A null or empty hierarchy name yields no dialog, so nothing opens.
                MemberChoiceDialog dlg = this.GetMemberChoiceDialog(e.Args.HierarchyUniqueName) as MemberChoiceDialog;
                if (dlg != null)
                {
                    dlg.Tag = sender as SortByTupleDetailsControl;
                    dlg.Show();
                }
            }
        }

        /// <summary>
        /// Returns the cached dialog for the hierarchy, or builds, wires and caches a new one;
        /// returns null for a null or empty name.
        /// </summary>
        private IChoiceDialog GetMemberChoiceDialog(string hierarchyUniqueName)
        {
            if (string.IsNullOrEmpty(hierarchyUniqueName))
            {
                return null;
            }

            IChoiceDialog dlg = null;
            if (m_ChoiceDialogs.ContainsKey(hierarchyUniqueName))
            {
                dlg = m_ChoiceDialogs[hierarchyUniqueName];
            }

            // A key that is present but holds null is handled like a missing key and rebuilt.
            if (dlg == null)
            {
                MemberChoiceDialog memberChoice = new MemberChoiceDialog();
                memberChoice.ChoiceControl.CubeName = this.CubeName;
                memberChoice.ChoiceControl.ConnectionString = this.ConnectionString;
                memberChoice.ChoiceControl.HierarchyUniqueName = hierarchyUniqueName;
                memberChoice.ChoiceControl.LogManager = this.LogManager;
                // The loader is requested only here, on first creation; a cached dialog keeps
                // whatever loader it got at that time.
                GetIDataLoaderArgs e = new GetIDataLoaderArgs();
                this.Raise_GetOlapDataLoader(e);
                if (e.Handled)
                {
                    memberChoice.ChoiceControl.OlapDataLoader = e.Loader;
                }

                // OK and Cancel are subscribed once at creation, so reopening a cached dialog does
                // not add duplicate handlers.
                memberChoice.DialogOk += new EventHandler(MemberChoice_DialogOk);
                memberChoice.DialogCancel += new EventHandler(MemberChoice_DialogCancel);

                dlg = memberChoice;
                // The indexer adds or replaces the entry, so a rebuilt dialog overwrites a null
                // slot without throwing.
                m_ChoiceDialogs[hierarchyUniqueName] = dlg;
            }
            return dlg;
        }

        void MemberChoice_DialogCancel(object sender, EventArgs e)
        {
            MemberChoiceDialog memberChooseDialog = sender as MemberChoiceDialog;
            if (memberChooseDialog != null)
            {
                SortByTupleDetailsControl control = memberChooseDialog.Tag as SortByTupleDetailsControl;
                if (control != null)
                {
                    // Cancel only ends any pending edit in the grid that opened the dialog; the
                    // row's member values are left as they were.
                    control.RootDataGrid.CancelEdit();
                }
            }
        }

        private void MemberChoice_DialogOk(object sender, EventArgs e)
        {
            MemberChoiceDialog memberChooseDialog = sender as MemberChoiceDialog;
            if (memberChooseDialog != null)
            {
                SortByTupleDetailsControl control = memberChooseDialog.Tag as SortByTupleDetailsControl;
                if (control != null)
                {
                    // The target row is whichever row is selected in the sender grid at the moment
                    // OK is pressed.
                    var item = control.RootDataGrid.SelectedItem as TupleItem;
                    if (item != null)
                    {
                        List<MemberChoiceSettings> includeInfo = memberChooseDialog.ChoiceControl.SelectedInfo;
                        // Only a single plain selection is accepted: one member with no child
                        // settings is written to the row, while two members, no members, or one
                        // member with child settings leave the row unchanged.
                        if (includeInfo != null &&
                            includeInfo.Count == 1 &&
                            includeInfo[0].Children.Count == 0)
                        {
                            item.MemberCaption = memberChooseDialog.ChoiceControl.SelectedInfo[0].Caption;
                            item.MemberUniqueName = memberChooseDialog.ChoiceControl.SelectedInfo[0].UniqueName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same create-once scheme as the member dialog, fixed to the "[Measures]" key and with no
        /// hierarchy set on its choice control.
        /// </summary>
        private IChoiceDialog GetMeasureChoiceDialog()
        {
            IChoiceDialog dlg = null;
            if (m_ChoiceDialogs.ContainsKey("[Measures]"))
            {
                dlg = m_ChoiceDialogs["[Measures]"];
            }

            if (dlg == null)
            {
                MeasureChoiceDialog measureChoice = new MeasureChoiceDialog();
                measureChoice.ChoiceControl.CubeName = this.CubeName;
                measureChoice.ChoiceControl.ConnectionString = this.ConnectionString;
                measureChoice.ChoiceControl.LogManager = this.LogManager;
                GetIDataLoaderArgs e = new GetIDataLoaderArgs();
                this.Raise_GetOlapDataLoader(e);
                if (e.Handled)
                {
                    measureChoice.ChoiceControl.OlapDataLoader = e.Loader;
                }

                measureChoice.DialogOk += new EventHandler(MeasureChoice_DialogOk);
                measureChoice.DialogCancel += new EventHandler(MeasureChoice_DialogCancel);

                dlg = measureChoice;
                m_ChoiceDialogs["[Measures]"] = dlg;
            }

            return dlg;
        }

        void MeasureChoice_DialogCancel(object sender, EventArgs e)
        {
            MeasureChoiceDialog measureChoiceDialog = sender as MeasureChoiceDialog;
            if (measureChoiceDialog != null)
            {
                SortByTupleDetailsControl control = measureChoiceDialog.Tag as SortByTupleDetailsControl;
                if (control != null)
                {
                    // As with the member dialog, Cancel only ends a pending edit in the grid that
                    // opened it.
                    control.RootDataGrid.CancelEdit();
                }
            }
        }

        private void MeasureChoice_DialogOk(object sender, EventArgs e)
        {
            MeasureChoiceDialog measureChoiceDialog = sender as MeasureChoiceDialog;
            if (measureChoiceDialog != null)
            {
                SortByTupleDetailsControl control = measureChoiceDialog.Tag as SortByTupleDetailsControl;
                if (control != null)
                {
                    var item = control.RootDataGrid.SelectedItem as TupleItem;
                    // Here SelectedInfo is a single item rather than a list, so any non-null
                    // selection is written to the selected row.
                    if (item != null && measureChoiceDialog.ChoiceControl.SelectedInfo != null)
                    {
                        item.MemberCaption = measureChoiceDialog.ChoiceControl.SelectedInfo.Caption;
                        item.MemberUniqueName = measureChoiceDialog.ChoiceControl.SelectedInfo.UniqueName;
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a fresh result from the current UI state; an area whose mode is not checked
        /// leaves its fields as the new PivotGridSortDetails initialises them.
        /// </summary>
        public PivotGridSortDetails GetSortDetails()
        {
            PivotGridSortDetails res = new PivotGridSortDetails();

            if (rb_Columns_ByProperty.IsChecked.Value)
            {
                res.Columns_SortByProperty = new Dictionary<string, SortByPropertyDescriptor>();
                foreach (SortByPropertySettings item in this.Columns_SortByProperty.PropertySortItems)
                {
                    SortByPropertyDescriptor descriptor = new SortByPropertyDescriptor() 
                    { 
                        Property = item.PropertyDescr.Caption, 
                        Type = item.SortTypeDescr.Type 
                    };
                    // Dictionary.Add throws ArgumentException if two property items share the same
                    // hierarchy unique name.
                    res.Columns_SortByProperty.Add(item.HierarchyUniqueName, descriptor);
                }
            }
            if (rb_Rows_ByProperty.IsChecked.Value)
            {
                res.Rows_SortByProperty = new Dictionary<string, SortByPropertyDescriptor>();
                foreach (SortByPropertySettings item in this.Rows_SortByProperty.PropertySortItems)
                {
                    SortByPropertyDescriptor descriptor = new SortByPropertyDescriptor() 
                    { 
                        Property = item.PropertyDescr.Caption, 
                        Type = item.SortTypeDescr.Type 
                    };
                    res.Rows_SortByProperty.Add(item.HierarchyUniqueName, descriptor);
                }
            }

            // A checked by-value mode whose sort type is None is not saved, so that area's
            // by-value entry stays unset.
            if (rb_Columns_ByValue.IsChecked.Value &&
                Columns_SortByValue.SortType != Lanvafen.Olap.Core.Types.SortTypes.None)
            {
                res.Columns_SortByValue = new SortByValueDescriptor()
                                              {
                                                  Type = Columns_SortByValue.SortType
                                              };
                foreach (TupleItem item in Columns_SortByValue.List)
                {
                    ShortMemberInfo member = new ShortMemberInfo(item.HierarchyUniqueName, item.MemberUniqueName, item.MemberCaption);
                    // Ordinary rows go into Tuple keyed by hierarchy, where a later row with the
                    // same hierarchy replaces an earlier one. The custom row becomes Measure, and
                    // if several rows are custom the last one wins. Rows whose member was cleared
                    // are included with empty names.
                    if (!item.IsCustom)
                    {
                        res.Columns_SortByValue.Tuple[item.HierarchyUniqueName] = member;
                    }
                    else
                    {
                        res.Columns_SortByValue.Measure = member;
                    }
                }
            }
            // Same rules as the columns block, applied to the rows grid.
            if (rb_Rows_ByValue.IsChecked.Value &&
                Rows_SortByValue.SortType != Lanvafen.Olap.Core.Types.SortTypes.None)
            {
                res.Rows_SortByValue = new SortByValueDescriptor()
                                           {
                                               Type = Rows_SortByValue.SortType
                                           };
                foreach (TupleItem item in Rows_SortByValue.List)
                {
                    ShortMemberInfo member = new ShortMemberInfo(item.HierarchyUniqueName, item.MemberUniqueName, item.MemberCaption);
                    if (!item.IsCustom)
                    {
                        res.Rows_SortByValue.Tuple[item.HierarchyUniqueName] = member;
                    }
                    else
                    {
                        res.Rows_SortByValue.Measure = member;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Loads sortInfo into all four editors and checks radio buttons to match. Only a null
        /// sortInfo is rejected; its SortDetails is read without a check and must be non-null.
        /// </summary>
        public void Initialize(SortSettingsControlInfo sortInfo, Lanvafen.Olap.Core.Types.AreaType area)
        {
            if (sortInfo == null)
            {
                throw new ArgumentNullException("sortInfo");
            }

            // Any other area value leaves the selected tab unchanged.
            switch (area)
            {
                case Lanvafen.Olap.Core.Types.AreaType.Rows:
                    this.tabControl.SelectedItem = Rows_Sort_TabItem;
                    break;
                case Lanvafen.Olap.Core.Types.AreaType.Columns:
                    this.tabControl.SelectedItem = Columns_Sort_TabItem;
                    break;
            }

            // The columns by-value grid is built from the row tuple and the rows grid from the
            // column tuple, so each reset button is shown only when the opposite tuple exists.
            this.Columns_ResetContextButton.Visibility = (sortInfo.Rows_Tuple == null) ? Visibility.Collapsed : Visibility.Visible;
            this.Rows_ResetContextButton.Visibility = (sortInfo.Columns_Tuple == null) ? Visibility.Collapsed : Visibility.Visible;

            m_Sort_Details = sortInfo;
            bool columnsPropertiesChecked = false;
            Columns_SortByProperty.PropertySortItems.Clear();
            if (sortInfo.SortDetails.Columns_SortByProperty != null)
            {
                foreach (KeyValuePair<string, SortByPropertyDescriptor> de in sortInfo.SortDetails.Columns_SortByProperty)
                {
                    this.Columns_SortByProperty.PropertySortItems.Add(new SortByPropertySettings(de.Key, de.Value));
                    // Property mode is switched on if at least one stored descriptor has a sort
                    // type other than None; for example one None and one other type turns it on,
                    // while all None leaves it off.
                    columnsPropertiesChecked |= de.Value.Type != Lanvafen.Olap.Core.Types.SortTypes.None;
                }
            }
            this.Columns_SortByProperty.Refresh();

            bool rowsPropertiesChecked = false;
            Rows_SortByProperty.PropertySortItems.Clear();
            if (sortInfo.SortDetails.Rows_SortByProperty != null)
            {
                foreach (KeyValuePair<string, SortByPropertyDescriptor> de in sortInfo.SortDetails.Rows_SortByProperty)
                {
                    this.Rows_SortByProperty.PropertySortItems.Add(new SortByPropertySettings(de.Key, de.Value));
                    rowsPropertiesChecked |= de.Value.Type != Lanvafen.Olap.Core.Types.SortTypes.None;
                }
            }
            this.Rows_SortByProperty.Refresh();

            this.Columns_SortByValue.List.Clear();
            if (sortInfo.SortDetails.Columns_SortByValue != null)
            {
                this.Columns_SortByValue.SortType = sortInfo.SortDetails.Columns_SortByValue.Type;
                // Stored tuple members come back as ordinary rows. If the stored tuple has no
                // "[Measures]" member, a custom measure row is added from the stored Measure,
                // which then must be non-null.
                foreach (KeyValuePair<string, ShortMemberInfo> de in sortInfo.SortDetails.Columns_SortByValue.Tuple)
                {
                    this.Columns_SortByValue.List.Add(new TupleItem(de.Value));
                }
                if (!sortInfo.SortDetails.Columns_SortByValue.Tuple.ContainsKey("[Measures]"))
                {
                    this.Columns_SortByValue.List.Add(new TupleItem 
                        { 
                            HierarchyUniqueName = "[Measures]",
                            MemberCaption = sortInfo.SortDetails.Columns_SortByValue.Measure.Caption,
                            MemberUniqueName = sortInfo.SortDetails.Columns_SortByValue.Measure.UniqueName,
                            IsCustom = true, 
                            IsReadOnly = false 
                        });
                }
            }
            else
            {
                // With no stored by-value settings the sort type starts at None and the grid is
                // seeded from the row tuple, plus an empty custom measure row unless that tuple
                // already has a "[Measures]" member. With no row tuple the grid holds only that
                // empty measure row.
                this.Columns_SortByValue.SortType = Lanvafen.Olap.Core.Types.SortTypes.None;

                if (sortInfo.Rows_Tuple != null)
                {
                    foreach (KeyValuePair<string, ShortMemberInfo> de in sortInfo.Rows_Tuple)
                    {
                        this.Columns_SortByValue.List.Add(new TupleItem(de.Value));
                    }
                }

                if (sortInfo.Rows_Tuple == null ||
                    sortInfo.Rows_Tuple != null && !sortInfo.Rows_Tuple.ContainsKey("[Measures]"))
                {
                    this.Columns_SortByValue.List.Add(new TupleItem 
                        {
                            HierarchyUniqueName = "[Measures]", 
                            IsCustom = true,
                            IsReadOnly= false 
                        });
                }
            }
            this.Columns_SortByValue.Refresh();

            // The rows side mirrors the columns side but is seeded from the column tuple.
            this.Rows_SortByValue.List.Clear();
            if (sortInfo.SortDetails.Rows_SortByValue != null)
            {
                this.Rows_SortByValue.SortType = sortInfo.SortDetails.Rows_SortByValue.Type;
                foreach (KeyValuePair<string, ShortMemberInfo> de in sortInfo.SortDetails.Rows_SortByValue.Tuple)
                {
                    this.Rows_SortByValue.List.Add(new TupleItem(de.Value));
                }
                if (!sortInfo.SortDetails.Rows_SortByValue.Tuple.ContainsKey("[Measures]"))
                {
                    this.Rows_SortByValue.List.Add(new TupleItem 
                        { 
                            HierarchyUniqueName = "[Measures]",
                            MemberCaption = sortInfo.SortDetails.Rows_SortByValue.Measure.Caption,
                            MemberUniqueName = sortInfo.SortDetails.Rows_SortByValue.Measure.UniqueName,
                            IsCustom = true, 
                            IsReadOnly = false 
                        });
                }
            }
            else
            {
                this.Rows_SortByValue.SortType = Lanvafen.Olap.Core.Types.SortTypes.None;

                if (sortInfo.Columns_Tuple != null)
                {
                    foreach (KeyValuePair<string, ShortMemberInfo> de in sortInfo.Columns_Tuple)
                    {
                        this.Rows_SortByValue.List.Add(new TupleItem(de.Value));
                    }
                }

                if (sortInfo.Columns_Tuple == null ||
                    sortInfo.Columns_Tuple != null && !sortInfo.Columns_Tuple.ContainsKey("[Measures]"))
                {
                    this.Rows_SortByValue.List.Add(new TupleItem 
                        {
                            HierarchyUniqueName = "[Measures]", 
                            IsCustom = true,
                            IsReadOnly = false 
                        });
                }
            }
            this.Rows_SortByValue.Refresh();

            // Radio buttons are only ever set to true here, never cleared, so a mode with no
            // stored settings keeps whatever state its button already had. By-value is checked
            // after by-property, so when both apply it is set last.
            if (columnsPropertiesChecked)
            {
                this.rb_Columns_ByProperty.IsChecked = true;
            }
            if (rowsPropertiesChecked)
            {
                this.rb_Rows_ByProperty.IsChecked = true;
            }

            // A stored by-value descriptor with type None is still loaded into the grid but does
            // not check the by-value button.
            if (sortInfo.SortDetails.Columns_SortByValue != null &&
                sortInfo.SortDetails.Columns_SortByValue.Type != Lanvafen.Olap.Core.Types.SortTypes.None)
            {
                this.rb_Columns_ByValue.IsChecked = true;
            }
            if (sortInfo.SortDetails.Rows_SortByValue != null &&
                sortInfo.SortDetails.Rows_SortByValue.Type != Lanvafen.Olap.Core.Types.SortTypes.None)
            {
                this.rb_Rows_ByValue.IsChecked = true;
            }
        }

        /// <summary>
        /// Rebuilds the columns by-value grid from the stored row tuple while keeping the current
        /// custom "[Measures]" row object, so the chosen measure survives; with several such rows
        /// the last one is kept.
        /// </summary>
        private void Columns_ResetContextButton_Click(object sender, RoutedEventArgs e)
        {
            TupleItem tupleItem = null;
            foreach (TupleItem item in Columns_SortByValue.List)
            {
                if (item.HierarchyUniqueName == "[Measures]" && item.IsCustom)
                {
                    tupleItem = item;
                }
            }
            
            Columns_SortByValue.List.Clear();
            // Without stored details or a row tuple the grid is left empty, with no measure row.
            if (m_Sort_Details != null && m_Sort_Details.Rows_Tuple != null)
            {
                foreach (KeyValuePair<string, ShortMemberInfo> de in m_Sort_Details.Rows_Tuple)
                {
                    this.Columns_SortByValue.List.Add(new TupleItem(de.Value));
                }
                if (!m_Sort_Details.Rows_Tuple.ContainsKey("[Measures]"))
                {
                    // A measure row is added only when the tuple lacks "[Measures]": the kept row,
                    // or a new empty custom row if the grid had none.
                    Columns_SortByValue.List.Add(tupleItem ?? new TupleItem { 
                            HierarchyUniqueName = "[Measures]",
                            IsCustom = true,
                            IsReadOnly = false 
                        });
                }
            }
            Columns_SortByValue.Refresh();            
        }

        /// <summary>
        /// Same rebuild for the rows grid, using the stored column tuple and keeping its current
        /// custom measure row.
        /// </summary>
        private void Rows_ResetContextButton_Click(object sender, RoutedEventArgs e)
        {
            TupleItem tupleItem = null;
            foreach (TupleItem item in Rows_SortByValue.List)
            {
                if (item.HierarchyUniqueName == "[Measures]" && item.IsCustom)
                {
                    tupleItem = item;
                }
            }
            Rows_SortByValue.List.Clear();
            if (m_Sort_Details != null && m_Sort_Details.Columns_Tuple != null)
            {
                foreach (KeyValuePair<string, ShortMemberInfo> de in m_Sort_Details.Columns_Tuple)
                {
                    this.Rows_SortByValue.List.Add(new TupleItem(de.Value));
                }
                if (!m_Sort_Details.Columns_Tuple.ContainsKey("[Measures]"))
                {
                    Rows_SortByValue.List.Add(tupleItem ?? new TupleItem {
                            HierarchyUniqueName = "[Measures]",
                            IsCustom = true,
                            IsReadOnly = false 
                        });
                }
            }
            Rows_SortByValue.Refresh();
            
        }

        #endregion

    }
}
