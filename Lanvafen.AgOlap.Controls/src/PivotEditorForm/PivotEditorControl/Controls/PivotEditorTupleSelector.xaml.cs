/*
 * Builds one choice popup per hierarchy on the pivot editor's row axis and reads the chosen sets
 * back. InitializeSelector clears the host panel and the map, then creates a popup for each
 * hierarchy. Hierarchies that OlapHelper.IsMeasure accepts get a measure popup; every other one
 * gets a member popup preset to its DefaultMember. Each popup is wrapped in a captioned header
 * control and recorded under the hierarchy's unique name. SelectedData later walks that map, so it
 * reflects whatever InitializeSelector last built; all popups share the editor's connection, cube
 * name and new-items subcube.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using garsaNex.Core;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.UI.Services;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Helpers;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Controls
{
    /// <summary>
    /// Контрол, отображащий выборку для кортежа.
    /// </summary>
    public partial class PivotEditorTupleSelector : UserControl
    {
        private bool _isBusy;

        /// <summary>
        /// Maps each hierarchy unique name to its popup; InitializeSelector fills it and
        /// SelectedData reads it.
        /// </summary>
        private readonly Dictionary<string, Control> _hierarchy2Choice = new Dictionary<string, Control>();
        /// <summary>
        /// Конструктор PivotEditorTupleSelector.
        /// </summary>
        public PivotEditorTupleSelector()
        {
            InitializeComponent();
        }

        internal SelectedData SelectedData
        {
            get
            {
                // A new snapshot is built on each read, in the dictionary's enumeration order.
                // Measure popups contribute an empty string, because GetSelectedSet reads sets
                // only from member popups.
                return new SelectedData
                {
                    SelectedSets = _hierarchy2Choice.Select(
                        kv => new SelectedHierarchySet(kv.Key, GetSelectedSet(kv.Value))).ToList()
                };
            }
        }
        /// <summary>
        /// Выбранное множество в выборке.
        /// </summary>
        public string SelectedSet { get; private set; }


        public void InitializeSelector(PivotEditorCntrl pivotEditor)
        {
            var aData = pivotEditor._pivotTable.RowAxisData;
            // With no row-axis data the method returns before clearing anything, so previously
            // built popups and map entries stay in place.
            if (aData == null) return;

            List<HierarchyDescription> hierarchies = aData.Hierarchies;

            _memberChoiceHost.Children.Clear();
            _hierarchy2Choice.Clear();
            foreach (var hierarchy in hierarchies)
            {
                var hierarchyUniqueName = hierarchy.UniqueName;
                
                bool isMeasure = OlapHelper.IsMeasure(hierarchyUniqueName);
                Control c = isMeasure
                    ? CreateMeasureChoiceControl(pivotEditor)
                    : CreateMemberChoiceControl(pivotEditor, hierarchyUniqueName);
                  
                // The indexer overwrites, so a repeated unique name keeps only the last popup in
                // the map, although both popups appear in the panel.
                _hierarchy2Choice[hierarchyUniqueName] = c;
                
                // The top margin of 20 separates each captioned section from the one above it.
                var hcc = new garsaNex.UI.Controls.HeaderedContentControlXm()
                                  {
                                      Header = hierarchy.Caption,
                                      Content = c,
                                      Margin = new Thickness(0, 20, 0, 0),
                                      HorizontalContentAlignment = HorizontalAlignment.Stretch
                                  };
                _memberChoiceHost.Children.Add(hcc);
            }
        }

        private Control CreateMeasureChoiceControl(PivotEditorCntrl pivotEditor)
        {
            var measurePopUp = new MeasureChoicePopUp
                                   {
                                       Connection = pivotEditor.Connection,
                                       ACubeName = pivotEditor.CubeName,
                                       ASubCube = GetSubCube(pivotEditor),
                                   };
            measurePopUp.OlapDataLoader = pivotEditor.DataLoaderProvider(measurePopUp);
            return measurePopUp;
        }

        /// <summary>
        /// Reads from the editor's new-items subcube provider, with no hierarchy set applied, and
        /// passes null to Return as the fallback value.
        /// </summary>
        private string GetSubCube(PivotEditorCntrl pivotEditor)
        {
            return pivotEditor
                .NewItemsSubCubeProvider
                .Return(
                p => p.SubCubeString,
                null);
        }

        private Control CreateMemberChoiceControl(PivotEditorCntrl pivotEditor, string hierarchy)
        {
            // The popup starts with the default member selected, so an untouched popup for
            // hierarchy [Product] reports "[Product].DefaultMember".
            var memberPopUp = new MemberChoicePopUp
                                  {
                                      Connection = pivotEditor.Connection,
                                      ACubeName = pivotEditor.CubeName,
                                      AHierarchyName = hierarchy,
                                      ASubCube = GetSubCube(pivotEditor),
                                      SelectedSet = string.Format("{0}.DefaultMember", hierarchy),
                                  };
            memberPopUp.IsBusyChanged += OnIsBusyChanged;
            memberPopUp.OlapDataLoader = pivotEditor.DataLoaderProvider(memberPopUp);
            return memberPopUp;
        }

        private void OnIsBusyChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Признак, указывающий, что какой-то из контролов данного контрола занят.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            private set
            {
                // Returning on an unchanged value means _busyFrame visibility is updated only on a
                // real change.
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                _busyFrame.Visibility = _isBusy.ToVisibility();
            }
        }

        private string GetSelectedSet(Control choice)
        {
            // Any control that is not a member popup, such as a measure popup, yields an empty
            // string rather than null.
            var memberChoice = choice as MemberChoicePopUp;
            if (memberChoice != null)
            {
                return memberChoice.SelectedSet;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Immutable pair of a hierarchy unique name and the set chosen for it.
    /// </summary>
    internal class SelectedHierarchySet
    {
        public SelectedHierarchySet(string hierarchy, string selectedSet)
        {
            Hierarchy = hierarchy;
            SelectedSet = selectedSet;
        }

        public string Hierarchy { get; private set; }

        public string SelectedSet { get; private set; }
    }

    internal class SelectedData
    {
        public List<SelectedHierarchySet> SelectedSets { get; internal set; }
    }
}
