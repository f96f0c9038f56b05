/*
 * Builds a four-area pivot layout (filters, rows, columns, data) and turns what the areas hold
 * into MDX through a query builder chosen by the designer settings. Drags from an attached cube
 * browser, and drags between areas, set IsReadyToDrop flags on the containers under the pointer.
 * When a drag completes, GetDropContainer picks the flagged area and the Add/OnDrop methods first
 * remove conflicting items from other areas, then add a new item control. Every user change is
 * bracketed by BeforeAreasQueryDesignerChange and AfterAreasQueryDesignerChange. Each area's
 * ItemsListChanged regenerates Query, which marks HasChanges and raises QueryChanged. Filter
 * builders are cached per item, and the ones used without a window are also registered by
 * hierarchy name so loaded members can be written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using garsaNex.UI;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.Filters;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.MdxDesigner;
using Lanvafen.AgOlap.Controls.MdxDesigner.Filters;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Common;

namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    public class PivotAreasQueryDesignerControl : AgControlBase
    {
        /// <summary>
        /// The four containers are created once in the constructor. Almost every method picks
        /// per-area rules by comparing a container to these fields by reference, so each field must
        /// keep pointing at the instance placed in the grid.
        /// </summary>
        public PivotAreaContainer m_RowsAreaContainer;
        public PivotAreaContainer m_ColumnsAreaContainer;
        public PivotAreaContainer m_FilterAreaContainer;
        public PivotAreaContainer m_DataAreaContainer;
        private Grid m_LayoutRoot;
        /// <summary>
        /// Invoked only when a filter builder is first created in FilteredItem_ShowFilter; it must
        /// be set before any filter is shown, because invoking a null delegate throws.
        /// </summary>
        public Func<IDataLoader> GetOlapDataLoader;
        /// <summary>
        /// Passed to QueryBuilder.BuildQuery by the parameterless GenerateMdxQuery; it stays null
        /// unless set through the QueryTransform property.
        /// </summary>
        private QueryTransform _queryTransform;
        /// <summary>
        /// One FilterBuilderControl per filtered item, created the first time the item's filter is
        /// shown and reused afterwards. Entries are disposed and removed by DeleteFilterWindow, or
        /// all at once by ClearFilterWindows.
        /// </summary>
        private readonly Dictionary<AreaItemControl, FilterBuilderControl> _filterCache = new Dictionary<AreaItemControl, FilterBuilderControl>();
        /// <summary>
        /// Builders used without a window, keyed by hierarchy unique name; only the first builder
        /// seen for a hierarchy is stored, and ChoiceControl_MembersForFiltersLoaded looks builders
        /// up here.
        /// </summary>
        private readonly Dictionary<string, FilterBuilderControl> _helperfiltersDict = new Dictionary<string, FilterBuilderControl>();
        /// <summary>
        /// Offset where a drag between areas began; area_DragCompleted adds the drag's total change
        /// to it to get the drop point.
        /// </summary>
        Point m_DragStart = new Point(0, 0);
        /// <summary>
        /// Running pointer position during a drag. Each delta from the cube browser or from an area
        /// is added onto it, and the sum is the point tested against area bounds.
        /// </summary>
        Point m_PrevDrag = new Point(0, 0);
        /// <summary>
        /// Last generated query text; starts empty, so the first non-empty query marks HasChanges.
        /// </summary>
        private string m_Query = string.Empty;
        bool m_HasChanges = false;

        public Guid Id { get; set; }

        public PivotAreasQueryDesignerControl()
        {
            // With both subcube strings empty, FromSet_PA uses the cube name alone and
            // SubCubeCurrent stays empty.
            SubCubeLocal = string.Empty;
            SubCubeGlobal = string.Empty;
            Connection = string.Empty;
            m_DesignerSetting = new MDXDesignerSettingWrapper();

            // The grid gets one row per area: filters in row 0, rows in row 1, columns in row 2,
            // data in row 3, each with a minimum height of 30.
            m_LayoutRoot = new Grid();
            #region Set Layout
            m_LayoutRoot.RowDefinitions.Add(new RowDefinition() { MinHeight = 30 });
            m_LayoutRoot.RowDefinitions.Add(new RowDefinition() { MinHeight = 30 });
            m_LayoutRoot.RowDefinitions.Add(new RowDefinition() { MinHeight = 30 });
            m_LayoutRoot.RowDefinitions.Add(new RowDefinition() { MinHeight = 30 });

            #region Filter Area
            m_FilterAreaContainer = new PivotAreaContainer()
            {
                AreaKind = PivotDesignerAreaKind.Filters,
                Margin = new Thickness(0, 0, 0, 5),
                Icon = UriResources.Images.FiltersArea16,
                Caption = Localization.MdxDesigner_FilterArea_Caption,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            
            // ItemRemoved disposes the item's cached filter builder and keeps Values items
            // consistent with the data area; ItemsListChanged regenerates the query.
            m_FilterAreaContainer.ItemRemoved += new EventHandler<AreaItemArgs>(AreaContainer_ItemRemoved);
            m_FilterAreaContainer.BeforeShowContextMenu += new EventHandler<AreaItemArgs>(m_FilterAreaContainer_BeforeShowContextMenu);
            m_FilterAreaContainer.ItemsListChanged += new EventHandler(AreaContainer_ItemsListChanged);

            m_LayoutRoot.Children.Add(m_FilterAreaContainer);
            Grid.SetRow(m_FilterAreaContainer, 0);

            // A transparent splitter that takes no tab stop shares row 0 with the filter area and
            // lets the user resize the area rows; the rows and columns areas get the same kind of
            // splitter, the data area none.
            GridSplitter split1 = new GridSplitter()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 1),
                IsTabStop = false,
                Background = new SolidColorBrush(Colors.Transparent)

            };
            m_LayoutRoot.Children.Add(split1);
            Grid.SetRow(split1, 0);

            #endregion
            #region Rows Area
            m_RowsAreaContainer = new PivotAreaContainer()
            {
                AreaKind = PivotDesignerAreaKind.Rows,
                Margin = new Thickness(0, 0, 0, 5),
                Icon = UriResources.Images.RowsArea16,
                Caption = Localization.MdxDesigner_RowsArea_Caption,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            m_RowsAreaContainer.ItemRemoved += new EventHandler<AreaItemArgs>(AreaContainer_ItemRemoved);
            m_RowsAreaContainer.BeforeShowContextMenu += new EventHandler<AreaItemArgs>(m_RowsAreaContainer_BeforeShowContextMenu);
            m_RowsAreaContainer.ItemsListChanged += new EventHandler(AreaContainer_ItemsListChanged);

            m_LayoutRoot.Children.Add(m_RowsAreaContainer);
            Grid.SetRow(m_RowsAreaContainer, 1);

            GridSplitter split2 = new GridSplitter()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 1),
                IsTabStop = false,
                Background = new SolidColorBrush(Colors.Transparent)

            };

            m_LayoutRoot.Children.Add(split2);
            Grid.SetRow(split2, 1);

            #endregion
            #region Columns Area
            m_ColumnsAreaContainer = new PivotAreaContainer()
            {
                AreaKind = PivotDesignerAreaKind.Columns,
                Margin = new Thickness(0, 0, 0, 5),
                Icon = UriResources.Images.ColumnsArea16,
                Caption = Localization.MdxDesigner_ColumnsArea_Caption,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            m_ColumnsAreaContainer.ItemRemoved += new EventHandler<AreaItemArgs>(AreaContainer_ItemRemoved);
            m_ColumnsAreaContainer.BeforeShowContextMenu += new EventHandler<AreaItemArgs>(m_ColumnsAreaContainer_BeforeShowContextMenu);
            m_ColumnsAreaContainer.ItemsListChanged += new EventHandler(AreaContainer_ItemsListChanged);

            m_LayoutRoot.Children.Add(m_ColumnsAreaContainer);
            Grid.SetRow(m_ColumnsAreaContainer, 2);

            GridSplitter split3 = new GridSplitter()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 1),
                IsTabStop = false,
                Background = new SolidColorBrush(Colors.Transparent)

            };
            m_LayoutRoot.Children.Add(split3);
            Grid.SetRow(split3, 2);

            #endregion
            #region Data Area
            m_DataAreaContainer = new PivotAreaContainer()
            {
                AreaKind = PivotDesignerAreaKind.Data,
                Margin = new Thickness(0, 0, 0, 0),
                Icon = UriResources.Images.DataArea16,
                Caption = Localization.MdxDesigner_DataArea_Caption
            };
            // The data area gets no BeforeShowContextMenu handler, so nothing in this control
            // makes the move entries visible on data items' context menus.
            m_DataAreaContainer.ItemRemoved += new EventHandler<AreaItemArgs>(AreaContainer_ItemRemoved);
            m_DataAreaContainer.ItemsListChanged += new EventHandler(AreaContainer_ItemsListChanged);

            m_LayoutRoot.Children.Add(m_DataAreaContainer);
            Grid.SetRow(m_DataAreaContainer, 3);

            #endregion
            #endregion

            // Area-to-area drags are wired for all four containers before the item command
            // handlers are attached.
            foreach (var area in EnumerateAreaContainers())
                AllowDragDrop(area);
            foreach (var area in EnumerateAreaContainers())
            {
                var cm = area;
                // Each item command is wrapped in a Before/After pair, so listeners see one change
                // per command.
                cm.BeforeItemCommand += (sender, args) =>
                                        OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null,
                                                                                                               null));

                var cm2 = area;
                cm2.AfterItemCommand += (sender, args) =>
                                        {
                                            // A Remove command runs the Values clean-up before the
                                            // After event is raised, so the clean-up belongs to
                                            // the same change.
                                            if (args.Command == AreaItemCommand.Remove)
                                                OnAreaItemRemoved((PivotAreaContainer)sender, args.ItemControl);

                                            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem,
                                                                                                                  null, null));
                                        };

            }
            // The grid becomes the content only after all areas, splitters and handlers are in
            // place.
            Content = m_LayoutRoot;
        }

        /// <summary>
        /// Builds the same parameters as GenerateMdxQuery from the current areas, but asks the
        /// selected builder for an update script instead of a query.
        /// </summary>
        public string GenerateUpdateScript()
        {
            return QueryBuilder.BuildUpdateScript(CreateBuilderParameters());
        }


        #region Methods

        /// <summary>
        /// Yields filter, columns, rows, data in that order; drag wiring, GetContainer(wrapper) and
        /// IsDesignerEnabled go through it. GetDropContainer uses its own order.
        /// </summary>
        IEnumerable<PivotAreaContainer> EnumerateAreaContainers()
        {
            yield return m_FilterAreaContainer;
            yield return m_ColumnsAreaContainer;
            yield return m_RowsAreaContainer;
            yield return m_DataAreaContainer;
        }

        #endregion

        #region Properties

        public string Connection { get; set; }
        public string SubCubeGlobal { get; set; }

        public string SubCubeLocal { get; set; }

        /// <summary>
        /// Only the filter builders read this. It is empty when both subcube strings are empty, so
        /// the member choice then works on the cube itself; otherwise it is the FROM clause built
        /// by FromSet_PA.
        /// </summary>
        private string SubCubeCurrent
        {
            get
            {
                string subCube = string.Empty;
                if (!string.IsNullOrEmpty(SubCubeGlobal) || !string.IsNullOrEmpty(SubCubeLocal ))
                    subCube = FromSet_PA;
                return subCube;
            }
        }


        /// <summary>
        /// Returns the first flagged area in the order rows, columns, filter, data, or null when
        /// none is flagged, so this order decides the target if several flags are set.
        /// </summary>
        public PivotAreaContainer GetDropContainer()
        {
            if (m_RowsAreaContainer.IsReadyToDrop)
                return m_RowsAreaContainer;
            else if (m_ColumnsAreaContainer.IsReadyToDrop)
                return m_ColumnsAreaContainer;
            else if (m_FilterAreaContainer.IsReadyToDrop)
                return m_FilterAreaContainer;
            else if (m_DataAreaContainer.IsReadyToDrop)
                return m_DataAreaContainer;
            return null;
        }        

        

        CubeDefInfo _cube = null;

        public CubeDefInfo Cube
        {
            get { return _cube; }
            set { _cube = value; }
        }



        /// <summary>
        /// Gives an empty string when no cube is set. Otherwise there are four cases: cube name
        /// only; global subcube only; local subcube as a SELECT over the cube; local subcube as a
        /// SELECT over the global subcube. For example, local "{[A]}" with no global subcube gives
        /// "( SELECT {[A]} FROM " + the converted cube name + " )".
        /// </summary>
        private string FromSet_PA
        {
            get
            {
                // Выполняем тонкую настройку FROM !!!
                if (Cube == null) return string.Empty;
                string strFromSet;
                if (string.IsNullOrEmpty(SubCubeGlobal) && string.IsNullOrEmpty(SubCubeLocal ))
                    strFromSet = OlapHelper.ConvertToQueryStyle(Cube.Name);
                else if (string.IsNullOrEmpty(SubCubeLocal))
                    strFromSet = OlapHelper.ConvertSubCubeToQueryStyle(SubCubeGlobal);
                else if (string.IsNullOrEmpty(SubCubeGlobal))
                    strFromSet = "( SELECT " + SubCubeLocal + " FROM " +
                                       OlapHelper.ConvertToQueryStyle(Cube.Name) + " )";
                else
                    strFromSet = "( SELECT " + SubCubeLocal + " FROM " +
                                       OlapHelper.ConvertSubCubeToQueryStyle(SubCubeGlobal) + " )";
                return strFromSet;
            }
        }


        /// <summary>
        /// Handed to the cube browser in AttachCubeBrowser, so set it before attaching;
        /// ClearMetadataFilterList does nothing while it is null.
        /// </summary>
        public MetadataFilterList MetadataFilterList { get; set; }

        public void ClearMetadataFilterList()
        {
            if (MetadataFilterList != null)
            {
                MetadataFilterList.ClearMetadataFilters();
            }
        }
        #endregion

        #region Control Methods


        /// <summary>
        /// Maps an area kind to its container; a value outside the four kinds throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal PivotAreaContainer GetContainer(PivotDesignerAreaKind pivotDesignerArea)
        {
            switch (pivotDesignerArea)
            {
                case PivotDesignerAreaKind.Columns:
                    return m_ColumnsAreaContainer;
                case PivotDesignerAreaKind.Rows:
                    return m_RowsAreaContainer;
                case PivotDesignerAreaKind.Data:
                    return m_DataAreaContainer;
                case PivotDesignerAreaKind.Filters:
                    return m_FilterAreaContainer;

                default:
                    throw new ArgumentOutOfRangeException("pivotDesignerArea");
            }
        }

        /// <summary>
        /// Searches the wrappers of the InfoItemControl items in all four areas using the wrapper's
        /// equality. It returns null when no area holds the wrapper and throws
        /// InvalidOperationException when more than one area does, because of SingleOrDefault.
        /// </summary>
        internal PivotAreaContainer GetContainer(AreaItemWrapper itemWrapper)
        {
            return
                EnumerateAreaContainers().
                    SingleOrDefault(c => c.Items.OfType<InfoItemControl>().Select(i => i.Wrapper).Contains(itemWrapper));
        }

        /// <summary>
        /// Read again on each access, so changing DesignerSetting.QueryBuilderKind affects the next
        /// query; an unknown kind throws.
        /// </summary>
        IMdxQueryBuilder QueryBuilder
        {
            get
            {
                switch (DesignerSetting.QueryBuilderKind)
                {
                    case QueryBuilderKind.Default:
                        return MdxQueryBuilder.Default;
                    case QueryBuilderKind.Excel:
                        return MdxQueryBuilder.Excel;
                    case QueryBuilderKind.Nested:
                        return MdxQueryBuilder.Nested;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        CubeBrowserCtrl _cubeBrowserCtrl;
        /// <summary>
        /// Stores the browser, gives it this control's MetadataFilterList and subscribes to its
        /// drag events. The handlers stay subscribed until DetachCubeBrowser is called with the
        /// same browser, and attaching the same browser twice subscribes twice.
        /// </summary>
        internal void AttachCubeBrowser(CubeBrowserCtrl cubeBrowser)
        {
             _cubeBrowserCtrl = cubeBrowser;
             if (_cubeBrowserCtrl != null)
             {
                 _cubeBrowserCtrl.MetadataFilterList = MetadataFilterList;
             }

            cubeBrowser.DragStarted += m_CubeBrowser_DragStarted;
            cubeBrowser.DragDelta += m_CubeBrowser_DragDelta;
            cubeBrowser.DragCompleted += m_CubeBrowser_DragCompleted;
        }

        /// <summary>
        /// Removes the handlers added by AttachCubeBrowser and forgets the browser, so
        /// CreateBuilderParameters then uses an empty named-set list.
        /// </summary>
        internal void DetachCubeBrowser(CubeBrowserCtrl cubeBrowser)
        {
            cubeBrowser.DragStarted -= m_CubeBrowser_DragStarted;
            cubeBrowser.DragDelta -= m_CubeBrowser_DragDelta;
            cubeBrowser.DragCompleted -= m_CubeBrowser_DragCompleted;
            _cubeBrowserCtrl = null;
        }

        void m_CubeBrowser_DragDelta(object sender, DragNodeArgs<DragDeltaEventArgsTarget> e)
        {
            // Сбрасываем состояние (при перетаскивании из СА на СА)
            ClearDropState();

            // The delta is added to the running position. For example, a start at (10,20) followed
            // by deltas (+5,0) and (+3,-2) gives (15,20) and then (18,18).
            m_PrevDrag = new Point(m_PrevDrag.X + e.Args.HorizontalChange, m_PrevDrag.Y + e.Args.VerticalChange);
            // The drop flags were just cleared, so after this call only the areas under the point
            // that accept this node type are flagged.
            OnMetadataDragDelta(e, m_PrevDrag);
        }

        void m_CubeBrowser_DragStarted(object sender, DragNodeArgs<DragStartedEventArgsTarget> e)
        {
            // Seeds the running position with the offset where the tree drag began, which the
            // deltas are then added to.
            m_PrevDrag = new Point(e.Args.HorizontalOffset, e.Args.VerticalOffset);

        }

        /// <summary>
        /// Returns without adding anything when the drag was cancelled, there is no node, or no
        /// area is flagged. Otherwise the node type decides the drop: the checks run in order and
        /// each one returns, so the first match wins.
        /// </summary>
        void m_CubeBrowser_DragCompleted(object sender, DragNodeArgs<DragCompletedEventArgsTarget> e)
        {
            var cbCtrl = (CubeBrowserCtrl)sender;

            var dropContainer = GetDropContainer();

            if (e.Args.Canceled || e.Node == null || dropContainer == null)
                return;

            var m = e.Node as InfoBaseTreeNode;

            // Описания Kpi
            if (m != null)
            {
                InfoBase info = m.Info;

                if (m is KpiStatusTreeNode)
                {
                    OnDropKpiDetails(dropContainer, info as KpiInfo, KpiType.Status);
                    return;
                }

                if (m is KpiTrendTreeNode)
                {
                    OnDropKpiDetails(dropContainer, info as KpiInfo, KpiType.Trend);
                    return;
                }

                if (m is KpiGoalTreeNode)
                {
                    OnDropKpiDetails(dropContainer, info as KpiInfo, KpiType.Goal);
                    return;
                }

                if (m is KpiValueTreeNode)
                {
                    OnDropKpiDetails(dropContainer, info as KpiInfo, KpiType.Value);
                    return;
                }

                // Kpi целиком
                if (m is KpiTreeNode)
                {
                    OnDropKpiNode(dropContainer, info as KpiInfo);
                    return;
                }


                // A dimension node is replaced by the hierarchy node it offers for dropping; when
                // it offers none, the drop is ignored.
                if (m is DimensionTreeNode)
                {
                    var frmNode = (m as DimensionTreeNode).GetDropHierarchyNode();
                    if (frmNode == null)
                        return;
                    info = frmNode.Info;
                }

                OnDropOlapMetadata(dropContainer, info);
                return;
            }

            // Calculated members and named sets are only reached when the node is not an
            // InfoBaseTreeNode.
            var cmNode = e.Node as CalculatedMemberTreeNode;
            if (cmNode != null && dropContainer != null)
            {
                OnDropOlapMetadata(dropContainer, cmNode.Info);
                return;
            }

            var cnsNode = e.Node as CalculatedNamedSetTreeNode;
            if (cnsNode != null)
            {
                OnDropOlapMetadata(dropContainer, cnsNode.Info);
                return;
            }

            // A member node needs the browser's cube info so the member's hierarchy can be
            // resolved; when the hierarchy is not found, nothing is dropped.
            var memberNode = e.Node as MemberLiteTreeNode;
            if (memberNode != null && memberNode.Info != null && cbCtrl.CubeInfo!=null)
            {
                var hi = cbCtrl.CubeInfo.GetHierarchy(memberNode.Info.HierarchyUniqueName);
                if (hi != null)
                    OnDropMember(memberNode.Info, hi);
            }

            return;
        }

        void OnDropMember(MemberData info, HierarchyInfo hierarchy)
        {
            // Calls GetDropContainer again; the flags are still set here because ClearDropState
            // has not run yet. For member nodes OnMetadataDragDelta only flags rows, columns or
            // filter.
            OnDropMember(GetDropContainer(), info, hierarchy, false, false);
        }

        /// <summary>
        /// Removes from one area the item that conflicts with infoBase by FindConcurent's rules,
        /// without raising ItemsListChanged.
        /// </summary>
        internal void RemoveConcurrent(PivotDesignerAreaKind areaKind, InfoBase infoBase)
        {
            var container = GetContainer(areaKind);
            container.RemoveItem(FindConcurent(container, infoBase), false);
        }

        /// <summary>
        /// Adds one member as a member filter. Items of the member's hierarchy are first removed
        /// from the areas that exclude the target: rows and columns exclude each other and data,
        /// filter excludes data, data excludes rows and columns. If the target already has a
        /// filtered item for that hierarchy, the member is merged into it; otherwise a new item is
        /// created. infoBase must be a LevelInfo or HierarchyInfo, or an exception is thrown.
        /// </summary>
        internal void AddMemberInt(PivotAreaContainer container, MemberData info, InfoBase infoBase, bool raise_ItemsListChanged, bool isAddLoop)
        {
            if (container == m_RowsAreaContainer)
            {
                m_ColumnsAreaContainer.RemoveItem(FindConcurent(m_ColumnsAreaContainer, info), false);
                m_DataAreaContainer.RemoveItem(FindConcurent(m_DataAreaContainer, info), false);
            }
            if (container == m_ColumnsAreaContainer)
            {
                m_RowsAreaContainer.RemoveItem(FindConcurent(m_RowsAreaContainer, info), false);
                m_DataAreaContainer.RemoveItem(FindConcurent(m_DataAreaContainer, info), false);
            }
            if (container == m_FilterAreaContainer)
            {
                m_DataAreaContainer.RemoveItem(FindConcurent(m_DataAreaContainer, info), false);
            }
            if (container == m_DataAreaContainer)
            {
                m_ColumnsAreaContainer.RemoveItem(FindConcurent(m_ColumnsAreaContainer, info), false);
                m_RowsAreaContainer.RemoveItem(FindConcurent(m_RowsAreaContainer, info), false);
            }


            // попытаемся обновить старый item 
            AreaItemControl concurent = FindConcurent(container, info);
            var concurentFiltered = concurent as FilteredItemControl;
            if (concurentFiltered != null && concurentFiltered.FilteredWrapper != null)
            {
                // && binds tighter than ||, so this accepts any hierarchy item, or a level item
                // whose level is the member's own level; a level item of another level falls
                // through and is replaced below.
                if (concurentFiltered is Hierarchy_AreaItemControl || concurentFiltered is Level_AreaItemControl && ((Level_AreaItemControl)concurentFiltered).Level != null && ((Level_AreaItemControl)concurentFiltered).Level.UniqueName == info.LevelName)
                {

                    // A member that is already listed as Selected is not added a second time, but
                    // the filter is still marked used and refreshed.
                    bool find = false;
                    foreach (var existing in concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.SelectedInfo)
                    {
                        if (existing.UniqueName == info.UniqueName && existing.SelectState == SelectStates.Selected)
                        {
                            find = true;
                        }
                    }


                    if (!find)
                    {
                        // Формируем конечный экран "Выбранные Элементы"
                        if (String.IsNullOrEmpty(concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.FilterSet))
                            concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.FilterSet = "{" + info.UniqueName + "}";
                        else
                        {
                            // Merges the member into the set text. For example, "{[A].[1]}" plus
                            // "[A].[2]" is trimmed, loses its closing brace, and becomes
                            // "{[A].[1], [A].[2]}".
                            string filterSet = concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.FilterSet.Trim();
                            if (filterSet.EndsWith("}"))
                                filterSet = filterSet.Substring(0, filterSet.Length - 1);
                            filterSet = filterSet + ", " + info.UniqueName + "}";
                            concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.FilterSet = filterSet;
                        }

                        // Формируем левый список
                        MemberChoiceSettings settings = new MemberChoiceSettings(info, SelectStates.Selected);
                        concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.SelectedInfo.Add(settings);
                    }
                    concurentFiltered.FilteredWrapper.CompositeFilter.MembersFilter.IsUsed = true;
                    concurentFiltered.Refresh();

                    // Обновляем закешированный фильтр
                    FilterBuilderControl fbc = _filterCache.GetValueOrDefault(concurent, null);
                    if (fbc != null)
                        fbc.MemberChoiceIsInitialized = false;
                    return;
                }
            }


            // Here the conflicting item is a level item of another level, an item without a
            // filtered wrapper, or null; it is replaced by a new item.
            container.RemoveItem(concurent, false);

            // The new item's filter holds just this member, with the set text "{" + unique name +
            // "}".
            Members_FilterWrapper mf = new Members_FilterWrapper();
            mf.SelectedInfo.Add(new MemberChoiceSettings(info, SelectStates.Selected));
            mf.FilterSet = "{" + info.UniqueName + "}";


            FilteredItemControl item = null;
            if (infoBase is LevelInfo)
            {
                var level = infoBase as LevelInfo;
                item = new Level_AreaItemControl(new Level_AreaItemWrapper(level));
            }
            else if (infoBase is HierarchyInfo)
            {
                var hierarchy = infoBase as HierarchyInfo;
                item = new Hierarchy_AreaItemControl(new Hierarchy_AreaItemWrapper(hierarchy));
            }
            else
            {
                throw new Exception("Unexpected InfoBase");
            }
            AttachAreaItemControlEvents(item);
            if (mf != null)
            {
                item.FilteredWrapper.CompositeFilter.MembersFilter = mf;
                item.FilteredWrapper.CompositeFilter.MembersFilter.IsUsed = true;
                item.Refresh();
            }


            // The item is added only to rows, columns or filter; for the data area it is built and
            // wired but never added.
            if (container == m_RowsAreaContainer)
                m_RowsAreaContainer.AddItem(item, raise_ItemsListChanged);
            if (container == m_ColumnsAreaContainer)
                m_ColumnsAreaContainer.AddItem(item, raise_ItemsListChanged);
            if (container == m_FilterAreaContainer)
                m_FilterAreaContainer.AddItem(item, raise_ItemsListChanged);

        }

        /// <summary>
        /// The After event and the clearing of the drop flags run in finally, so listeners get a
        /// closing event even if AddMemberInt throws.
        /// </summary>
        void OnDropMember(PivotAreaContainer container, MemberData info, HierarchyInfo hierarchy,
                          bool raise_ItemsListChanged, bool isAddLoop)
        {
            try
            {
                OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem,
                                                                                       null, null));

                AddMemberInt(container, info, hierarchy, raise_ItemsListChanged, isAddLoop);
            }
            finally
            {
                ClearDropState();

                OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
            }
        }



        /// <summary>
        /// Adds a metadata object to an area after removing any item it conflicts with in that
        /// area. Unless the target is the filter area, conflicts are also removed from columns,
        /// rows and data, so dropping into filters leaves the same hierarchy on rows or columns.
        /// Each kind is added only where it fits: calculated members and measures go to data; named
        /// sets and calculated named sets go to rows or columns; hierarchies and levels go to rows,
        /// columns or filter. In any other area the item is built but not added.
        /// </summary>
        internal void AddOlapMetadata(PivotAreaContainer container, IMdxSupport info, bool raise_ItemsListChanged)
        {
            // Удаление из противоположных областей
            AreaItemControl concurent = FindConcurent(container, info);
            container.RemoveItem(concurent, false);
            if (container != m_FilterAreaContainer)
            {
                concurent = FindConcurent(m_ColumnsAreaContainer, info);
                m_ColumnsAreaContainer.RemoveItem(concurent, false);

                concurent = FindConcurent(m_RowsAreaContainer, info);
                m_RowsAreaContainer.RemoveItem(concurent, false);

                concurent = FindConcurent(m_DataAreaContainer, info);
                m_DataAreaContainer.RemoveItem(concurent, false);
            }

            #region CalculatedMember
            var cm = info as CalcMemberInfo;
            if (cm != null)
            {
                var item = new CalculatedMember_AreaItemControl(new CalculatedMember_AreaItemWrapper(cm), UriResources.Images.CustomMeasure16);
                AttachAreaItemControlEvents(item);
                if (container == m_DataAreaContainer)
                {
                    // The count is taken before the new item is added. With exactly one item
                    // already in data, the new one makes two, so a Values item is put on columns
                    // unless columns already has one. Dropping the first measure into an empty
                    // data area adds no Values item.
                    var itemCount = m_DataAreaContainer.Items.Count;

                    if (itemCount == 1 && !IsExistValue(m_ColumnsAreaContainer))
                    {
                        var valuesItem = new Values_AreaItemControl();
                        AttachAreaItemControlEvents(valuesItem);
                        m_ColumnsAreaContainer.AddItem(valuesItem, false);
                    }

                    m_DataAreaContainer.AddItem(item, raise_ItemsListChanged);
                }                    
            }
            #endregion
            #region CalculatedNamedSet
            var cns = info as CalculatedNamedSetInfo;
            if (cns != null)
            {
                var item = new CalculateNamedSet_AreaItemControl(
                    new CalculatedNamedSet_AreaItemWrapper(cns), UriResources.Images.CustomNamedSet16);
                AttachAreaItemControlEvents(item);
                if (container == m_RowsAreaContainer)
                    m_RowsAreaContainer.AddItem(item, raise_ItemsListChanged);
                if (container == m_ColumnsAreaContainer)
                    m_ColumnsAreaContainer.AddItem(item, raise_ItemsListChanged);
            }
            #endregion

            #region NamedSet
            var ns = info as NamedSetInfo;
            if (ns != null)
            {
                var item = new NamedSet_AreaItemControl(new NamedSet_AreaItemWrapper(ns), UriResources.Images.NamedSet16);
                AttachAreaItemControlEvents(item);
                if (container == m_RowsAreaContainer)
                    m_RowsAreaContainer.AddItem(item, raise_ItemsListChanged);
                if (container == m_ColumnsAreaContainer)
                    m_ColumnsAreaContainer.AddItem(item, raise_ItemsListChanged);
            }
            #endregion
            #region Hierarhy & Level

            var hierarchy = info as HierarchyInfo;
            var level = info as LevelInfo;


            if (hierarchy != null || level != null)
            {
                FilteredItemControl item = null;

                if (hierarchy != null)
                {
                    item = new Hierarchy_AreaItemControl(new Hierarchy_AreaItemWrapper(hierarchy));
                }

                if (level != null)
                {
                    item = new Level_AreaItemControl(new Level_AreaItemWrapper(level), UriResources.Images.Level_All_16);
                }


                AttachAreaItemControlEvents(item);
                if (container == m_RowsAreaContainer)
                    m_RowsAreaContainer.AddItem(item, raise_ItemsListChanged);
                if (container == m_ColumnsAreaContainer)
                    m_ColumnsAreaContainer.AddItem(item, raise_ItemsListChanged);
                if (container == m_FilterAreaContainer)
                    m_FilterAreaContainer.AddItem(item, raise_ItemsListChanged);
            }
            #endregion


            #region Measure & CalculatedMember

            var measure = info as MeasureInfo;

            if (measure != null)
            {
                AreaItemControl item = null;


                if (measure != null)
                {
                    item = new Measure_AreaItemControl(new Measure_AreaItemWrapper(measure), UriResources.Images.Measure16);
                }

                if (item != null)
                {
                    AttachAreaItemControlEvents(item);

                    if (container == m_DataAreaContainer)
                    {
                        var itemCount = m_DataAreaContainer.Items.Count;

                        if (itemCount == 1 && !IsExistValue(m_ColumnsAreaContainer))
                        {
                            var valuesItem = new Values_AreaItemControl();
                            AttachAreaItemControlEvents(valuesItem);
                            m_ColumnsAreaContainer.AddItem(valuesItem, false);
                        }
                        m_DataAreaContainer.AddItem(item, raise_ItemsListChanged);
                    }

                }
            }
            #endregion

        }
        #endregion


        /// <summary>
        /// True when the area holds at least one Values item.
        /// </summary>
        private bool IsExistValue(PivotAreaContainer container)
        {
            var isExist = false;

            foreach (var item in container.Items)
            {
                var valueItem = item as Values_AreaItemControl;
                if (valueItem != null)
                    isExist = true;

            }
            return isExist;
        }

        /// <summary>
        /// Adds without raising ItemsListChanged and then raises AreaItemDrop. The After event and
        /// the flag reset run in finally, even when adding throws.
        /// </summary>
        void OnDropOlapMetadata(PivotAreaContainer container, IMdxSupport info)
        {
            try
            {
                OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem,
                                                                                       null, null));

                AddOlapMetadata(container, info, false);

                OnAreaItemDrop(new PivotAreasDropEventArgs(container, info));
            }
            finally
            {
                OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
                ClearDropState();
            }
        }

        internal event EventHandler<AreasQueryDesignerChangeEventArgs> BeforeAreasQueryDesignerChange;
        internal event EventHandler<AreasQueryDesignerChangeEventArgs> AfterAreasQueryDesignerChange;

        internal event EventHandler<PivotAreasDropEventArgs> AreaItemDrop;

        internal void OnAreaItemDrop(PivotAreasDropEventArgs e)
        {
            var hand = AreaItemDrop;
            if (hand != null) hand(this, e);
        }

        /// <summary>
        /// Drops one part of a KPI; the flags are cleared inside OnDropKpiDetailsImpl.
        /// </summary>
        void OnDropKpiDetails(PivotAreaContainer container, KpiInfo info, KpiType type)
        {
            OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem,
                                                                                     null, null));
            OnDropKpiDetailsImpl(container, info, type);
            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
        }

        /// <summary>
        /// Adds all four parts inside one Before/After pair, in the order Goal, Value, Status,
        /// Trend. Into an empty data area, Goal sees 0 items, Value sees 1 and adds a Values item
        /// to columns, and Status and Trend follow.
        /// </summary>
        void OnDropKpiNode(PivotAreaContainer container, KpiInfo info)
        {
            OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem,
                                                                                     null, null));
            OnDropKpiDetailsImpl(container, info, KpiType.Goal);
            OnDropKpiDetailsImpl(container, info, KpiType.Value);
            OnDropKpiDetailsImpl(container, info, KpiType.Status);
            OnDropKpiDetailsImpl(container, info, KpiType.Trend);
            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
        }

        /// <summary>
        /// Wraps the KPI with the requested part so the data-area lookup matches by name and part,
        /// and replaces only the same part of the same KPI. Any part other than Goal, Trend or
        /// Value gets the Status control type and icon. The item is added only when the target is
        /// the data area. The flags are cleared in finally.
        /// </summary>
        private void OnDropKpiDetailsImpl(PivotAreaContainer container, KpiInfo info, KpiType type)
        {
            try
            {
                var newInfo = new KpiInfoCustom(info);
                newInfo.Type = type;

                // Удаление из противоположных областей
                var concurent = FindConcurent(container, newInfo);
                container.RemoveItem(concurent, false);
                if (container != m_FilterAreaContainer)
                {
                    concurent = FindConcurent(m_ColumnsAreaContainer, info);
                    m_ColumnsAreaContainer.RemoveItem(concurent, false);

                    concurent = FindConcurent(m_RowsAreaContainer, info);
                    m_RowsAreaContainer.RemoveItem(concurent, false);

                    concurent = FindConcurent(m_DataAreaContainer, newInfo);
                    m_DataAreaContainer.RemoveItem(concurent, false);
                }

                var controlType = KpiControlType.Status;
                ImageSource icon = UriResources.Images.KpiStatus16;
                switch (type)
                {
                    case KpiType.Goal:
                        controlType = KpiControlType.Goal;
                        icon = UriResources.Images.KpiGoal16;
                        break;
                    case KpiType.Trend:
                        controlType = KpiControlType.Trend;
                        icon = UriResources.Images.KpiTrend16;
                        break;
                    case KpiType.Value:
                        controlType = KpiControlType.Value;
                        icon = UriResources.Images.KpiValue16;
                        break;
                }
                var newInfoControl = new Kpi_AreaItemControl(new Kpi_AreaItemWrapper(info, controlType), icon);
                AttachAreaItemControlEvents(newInfoControl);
                if (container == m_DataAreaContainer)
                {
                    var itemCount = m_DataAreaContainer.Items.Count;

                    if (itemCount == 1 && !IsExistValue(m_ColumnsAreaContainer))
                    {
                        var valuesItem = new Values_AreaItemControl();
                        AttachAreaItemControlEvents(valuesItem);
                        m_ColumnsAreaContainer.AddItem(valuesItem, false);
                    }

                    m_DataAreaContainer.AddItem(newInfoControl, false);

                }                    
            }
            finally
            {
                ClearDropState();
            }
        }

        #region QueryChanged Event
        public event EventHandler QueryChanged;

        /// <summary>
        /// Raised after every regeneration, whether or not the query text changed.
        /// </summary>
        void Raise_QueryChanged()
        {
            var hand = QueryChanged;
            if (hand != null) hand(this, EventArgs.Empty);
        }
        #endregion



        /// <summary>
        /// The filter's Cancelling and Cancelled events map to the Before and After events, so a
        /// cancelled filter still closes the pair it opened.
        /// </summary>
        void FilteredItemCanceledFilter(object sender, EventArgs e)
        {
            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
        }

        void FilteredItemCancelingFilter(object sender, EventArgs e)
        {
            OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
        }

        public MemberChoiceControlOptions MemberChoiceOptions { get; set; }


        #region ShowFilter Event
        /// <summary>
        /// Shows the member filter for a hierarchy or level item; any other sender is ignored. The
        /// cached builder is created on first use with the cube, subcube, connection, hierarchy,
        /// start level, multi-select and loader. On every call the item, cube name, options and
        /// filter are applied again. With a window, the result is handled in OnFilterWindowClosed;
        /// without one, the builder is registered so loaded members come back through
        /// ChoiceControl_MembersForFiltersLoaded.
        /// </summary>
        void FilteredItem_ShowFilter(object sender, ShowFilterEventArgs e)
        {
            Composite_FilterWrapper mfbc = null;
            var fi = sender as FilteredItemControl;
            if (fi == null)
                return;

            var hier = fi as Hierarchy_AreaItemControl;
            var level = fi as Level_AreaItemControl;

            if (hier != null)
                mfbc = hier.FilteredWrapper.CompositeFilter;

            if (level != null)
                mfbc = level.FilteredWrapper.CompositeFilter;


            if (hier == null && level == null)
                return;

            string hierUnique = string.Empty;
            string levelUnique = string.Empty;

            if (hier != null)
                hierUnique = hier.Hierarchy.UniqueName;

            // A level item starts the member choice at its level and takes the hierarchy from the
            // level.
            if (level != null)
            {
                levelUnique = level.Level.UniqueName;
                hierUnique = level.Level.HierarchyUniqueName;
            }

            var wrap = _filterCache.GetValueOrDefault(fi, null);





            if (wrap == null)
            {
                wrap = new FilterBuilderControl()
                               {
                                   CubeInfo = Cube
                               };
                wrap.ChoiceControl.CubeName = Cube != null ? Cube.Name : string.Empty;
                wrap.ChoiceControl.SubCube = SubCubeCurrent;
                wrap.ChoiceControl.Connection = Connection;
                wrap.ChoiceControl.HierarchyUniqueName = hierUnique;
                wrap.ChoiceControl.LogManager = LogManager;
                wrap.ChoiceControl.StartLevelUniqueName = levelUnique;
                wrap.ChoiceControl.MultiSelect = true;
                wrap.ChoiceControl.OlapDataLoader = GetOlapDataLoader();

                // The hierarchy and start level are fixed when the builder is created; later calls
                // for the same item reuse them.
                _filterCache[fi] = wrap;
            }
            
            wrap.Tag = fi;

            wrap.ChoiceControl.CubeName = Cube != null ? Cube.Name : string.Empty;
            wrap.ChoiceControl.Options = MemberChoiceOptions;
            // The extra filter control is enabled only for items in the rows or columns area.
            wrap.UseFilterControl = ReferenceEquals(fi.Area, m_ColumnsAreaContainer) || ReferenceEquals(fi.Area, m_RowsAreaContainer);
            wrap.Initialize(mfbc);
            if (e.IsWindowShow)
            {
                var fw = new FloatingWindow();
                fw.Title = Localization.FilterBuilder_Caption + "...";
                fw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                fw.Buttons = CommonWindowButtons.OkCancelButtons;

                fw.Content = wrap;
                fw.Width = 650d;
                fw.Height = 600d;

                var window = LanvafenWindowUtils.InitWindow(fw, this);
                window.Closed += OnFilterWindowClosed;

                // The Before event carries the item's wrapper and the current selected set;
                // OnFilterWindowClosed raises the matching After event whether the window ends
                // with OK or not.
                OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.Filter, fi.FilteredWrapper, wrap.ChoiceControl.SelectedSet));
                window.ShowDialog();
            }
            else
            {
                // The first builder registered for a hierarchy keeps the key; later builders for
                // the same hierarchy are not stored.
                if (!_helperfiltersDict.ContainsKey(wrap.ChoiceControl.HierarchyUniqueName))
                    _helperfiltersDict.Add(wrap.ChoiceControl.HierarchyUniqueName, wrap);
                // Removing before adding keeps exactly one subscription however often the filter
                // is shown this way.
                wrap.ChoiceControl.MembersForFiltersLoaded -= ChoiceControl_MembersForFiltersLoaded;
                wrap.ChoiceControl.MembersForFiltersLoaded += ChoiceControl_MembersForFiltersLoaded;
            }
        }

        /// <summary>
        /// Unsubscribes every registered builder before forgetting them, so none of them keeps
        /// calling back into this control.
        /// </summary>
        internal void ClearHelperFilters()
        {
            foreach (var filter in _helperfiltersDict.Values)
            {
                filter.ChoiceControl.MembersForFiltersLoaded -= ChoiceControl_MembersForFiltersLoaded;
            }
            _helperfiltersDict.Clear();
        }

        void ChoiceControl_MembersForFiltersLoaded(object sender, EventArgs e)
        {
            var control = sender as MemberChoiceControl;
            if (control == null)
                return;
            // The lookup uses the hierarchy name, so it resolves to the builder registered first
            // for that hierarchy, and the filter is written to that builder's Tag item. The
            // indexer throws KeyNotFoundException when the hierarchy is no longer registered.
            var wrap = _helperfiltersDict[control.HierarchyUniqueName];
            var item = (FilteredItemControl)wrap.Tag;
            RefreshLoadedFilters(item, wrap, false);
        }

        /// <summary>
        /// Each window is used once, so its handler is removed right away. The content is detached
        /// because the cached builder is hosted again in a new window next time, and a control can
        /// have only one parent.
        /// </summary>
        void OnFilterWindowClosed(object sender, EventArgs e)
        {
            var window = (FloatingWindow)sender;
            window.Closed -= OnFilterWindowClosed;

            var wrap = (FilterBuilderControl)window.Content;
            var item = (FilteredItemControl)wrap.Tag;
            window.Content = null;

            // GetValueOrDefault already gives false for a null result, so Cancel and a close
            // without a result both end up here; the After event with null arguments closes the
            // pair opened before ShowDialog.
            if (!window.DialogResult.GetValueOrDefault() || window.DialogResult == null)
            {
                OnAfterAreasQueryDesignerChange(null);
                return;
            }
            RefreshLoadedFilters(item, wrap, true);
        }

        /// <summary>
        /// Copies the builder's composite filter onto the item's wrapper and refreshes the item.
        /// With refreshGrid the After event carries the Filter action; otherwise FilterItemLoaded
        /// is raised. The wrapper is read before its filter is replaced, but it is the same object,
        /// so the event carries the new filter.
        /// </summary>
        private void RefreshLoadedFilters(FilteredItemControl filtered_Item, FilterBuilderControl filterControl, bool refreshGrid)
        {
            var filteredWrapper = filtered_Item.Return(f => f.FilteredWrapper, null);
            #region Обновила
            if (filtered_Item != null)
            {
                if (filtered_Item.FilteredWrapper != null)
                {
                    filtered_Item.FilteredWrapper.CompositeFilter = filterControl.CompositeFilter;
                }
                
                filtered_Item.Refresh();
            }
            #endregion


            if (refreshGrid)
            {
                OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.Filter, filteredWrapper, filterControl.ChoiceControl.SelectedSet));
            }
            else
            {
                var hand2 = FilterItemLoaded;
                if (hand2 != null) hand2(this, new EventArgs<FilteredItemControl>(filtered_Item));
            }
        }

        internal event EventHandler<EventArgs<FilteredItemControl>> FilterItemLoaded;
        #endregion


        /// <summary>
        /// Wires the drag events of one area; a null area is skipped.
        /// </summary>
        void AllowDragDrop(PivotAreaContainer area)
        {
            if (area == null)
                return;
            area.DragStarted += area_DragStarted;
            area.DragDelta += area_DragDelta;
            area.DragCompleted += area_DragCompleted;
        }

        /// <summary>
        /// Runs the action between a Before and an After event that carry the same action type and
        /// wrapper.
        /// </summary>
        void WrapLayoutChange(Action action, AreasQueryDesignerChangeAction actionType, AreaItemWrapper itemWrapper)
        {
            OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(actionType, itemWrapper, null));
            action();
            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(actionType, itemWrapper, null));
        }


        /// <summary>
        /// Ends a drag of an item out of an area. If the drop point is outside the layout root the
        /// item is removed; if it is over an accepting area the item moves there. All drop flags
        /// are reset in finally on every path.
        /// </summary>
        void area_DragCompleted(object sender, DragAreaItemArgs<DragCompletedEventArgs> e)
        {
            try
            {
                var container = sender as PivotAreaContainer;
                if (container == null)
                    return;

                // Start plus total change; for example, a start at (40,10) and a change of (5,-60)
                // give (45,-50), which is then tested against the root's bounds.
                var p = new Point(m_DragStart.X + e.Args.HorizontalChange, m_DragStart.Y + e.Args.VerticalChange);

                // Перетащили за пределы бордюра итоговой панели (дальше некуда)
                if (!GetSLBounds(m_LayoutRoot).Contains(p))
                {
                    // This removal keeps the ItemRemoved handler attached, so it counts as a
                    // delete: the cached filter builder is disposed and the Values rules run.
                    WrapLayoutChange(() => container.RemoveItem(e.Item, false),
                                     AreasQueryDesignerChangeAction.AreaItem, null);
                    return;
                }

                // Перетащили в область ожидаения
                // area_DragDelta never flags the source area ready, so the item always lands in a
                // different area. If the pointer is inside the root but over no accepting area,
                // nothing changes.
                if (GetDropContainer() != null)
                    MoveItem(container, e.Item, GetDropContainer());
            }
            finally
            {
                m_RowsAreaContainer.IsReadyToDrop = false;
                m_ColumnsAreaContainer.IsReadyToDrop = false;
                m_FilterAreaContainer.IsReadyToDrop = false;
                m_DataAreaContainer.IsReadyToDrop = false;
            }
        }

        /// <summary>
        /// Moves an item to another area between the Before and After change events, for a drag
        /// between areas and for the item's "Move to" menu entries; an item that the target area
        /// does not take stays where it is.
        /// </summary>
        void MoveItem(PivotAreaContainer container, AreaItemControl item, PivotAreaContainer target)
        {
            // A rejected move returns before any event is raised.
            if (!CanDragToArea(target, item))
                return;
            OnBeforeAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));

            // ItemRemoved is detached during the removal so the move is not treated as a delete.
            // Otherwise the filter builder cache would be disposed, and moving a Values item from
            // columns to rows would empty the data area.
            container.ItemRemoved -= AreaContainer_ItemRemoved;
            container.RemoveItem(item, false);
            container.ItemRemoved += AreaContainer_ItemRemoved;
            target.AddItem(item, false);

            OnAfterAreasQueryDesignerChange(new AreasQueryDesignerChangeEventArgs(AreasQueryDesignerChangeAction.AreaItem, null, null));
        }

        /// <summary>
        /// Which item types each area takes: data takes KPIs, measures and calculated members; rows
        /// and columns take hierarchies, levels, calculated named sets and Values; filter takes
        /// hierarchies and levels. NamedSet_AreaItemControl is in none of these lists, so this
        /// check rejects it for every area.
        /// </summary>
        private bool CanDragToArea(PivotAreaContainer container, AreaItemControl item)
        {
            if (item != null && container != null)
            {
                if (container == m_DataAreaContainer)
                {
                    if (item is Kpi_AreaItemControl || item is Measure_AreaItemControl || item is CalculatedMember_AreaItemControl)
                        return true;
                }
                if (container == m_RowsAreaContainer || container == m_ColumnsAreaContainer)
                {
                    if (item is Hierarchy_AreaItemControl || item is Level_AreaItemControl || item is CalculateNamedSet_AreaItemControl || item is Values_AreaItemControl)
                        return true;
                }
                if (container == m_FilterAreaContainer)
                {
                    if (item is Hierarchy_AreaItemControl || item is Level_AreaItemControl)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears all flags, then flags each area other than the source that contains the pointer
        /// and accepts the item. For example, a level item dragged from rows over the filter area
        /// flags only filter, while a measure dragged over rows flags nothing.
        /// </summary>
        void area_DragDelta(object sender, DragAreaItemArgs<DragDeltaEventArgs> e)
        {
            m_RowsAreaContainer.IsReadyToDrop = false;
            m_ColumnsAreaContainer.IsReadyToDrop = false;
            m_FilterAreaContainer.IsReadyToDrop = false;
            m_DataAreaContainer.IsReadyToDrop = false;

            var p = new Point(m_PrevDrag.X + e.Args.HorizontalChange, m_PrevDrag.Y + e.Args.VerticalChange);
            var container = sender as PivotAreaContainer;

            if (container != m_RowsAreaContainer)
            {
                var bounds = GetSLBounds(m_RowsAreaContainer);
                if (bounds.Contains(p) && CanDragToArea(m_RowsAreaContainer, e.Item))
                    m_RowsAreaContainer.IsReadyToDrop = true;
            }

            if (container != m_ColumnsAreaContainer)
            {
                var bounds = GetSLBounds(m_ColumnsAreaContainer);
                if (bounds.Contains(p) && CanDragToArea(m_ColumnsAreaContainer, e.Item))
                    m_ColumnsAreaContainer.IsReadyToDrop = true;
            }

            if (container != m_FilterAreaContainer)
            {
                var bounds = GetSLBounds(m_FilterAreaContainer);
                if (bounds.Contains(p) && CanDragToArea(m_FilterAreaContainer, e.Item))
                    m_FilterAreaContainer.IsReadyToDrop = true;
            }

            if (container != m_DataAreaContainer)
            {
                var bounds = GetSLBounds(m_DataAreaContainer);
                if (bounds.Contains(p) && CanDragToArea(m_DataAreaContainer, e.Item))
                    m_DataAreaContainer.IsReadyToDrop = true;
            }

            // The new position is stored so the next delta builds on it.
            m_PrevDrag = p;
        }

        void area_DragStarted(object sender, DragAreaItemArgs<DragStartedEventArgs> e)
        {
            // Both points start at the drag offset: completion adds the total change to
            // m_DragStart, and the deltas build on m_PrevDrag.
            m_DragStart = new Point(e.Args.HorizontalOffset, e.Args.VerticalOffset);
            m_PrevDrag = m_DragStart;
        }

        public event EventHandler HasChangesChanged;

        /// <summary>
        /// HasChangesChanged is raised only when the value actually flips.
        /// </summary>
        public bool HasChanges
        {
            get { return m_HasChanges; }
            set
            {
                if (m_HasChanges != value)
                {
                    m_HasChanges = value;

                    var hand = HasChangesChanged;
                    if (hand != null) hand(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Created in the constructor and read by QueryBuilder and CreateBuilderParameters.
        /// </summary>
        public MDXDesignerSettingWrapper m_DesignerSetting;

        public MDXDesignerSettingWrapper DesignerSetting
        {
            get { return m_DesignerSetting; }
        }

        /// <summary>
        /// Setting a different text marks HasChanges, but the setter never clears it; Clear sets
        /// the query first and then resets HasChanges, so the flag ends false.
        /// </summary>
        public string Query
        {
            get { return m_Query; }
            private set
            {
                if (m_Query != value)
                    HasChanges = true;
                m_Query = value;
            }
        }

        /// <summary>
        /// Each area's list change regenerates the whole query.
        /// </summary>
        void AreaContainer_ItemsListChanged(object sender, EventArgs e)
        {
            GenerateMdxEventQueryChanged();
        }

        List<CalcMemberInfo> _calculatedMembers;

        /// <summary>
        /// The setter also passes the list to the cube browser attached at that moment; a list set
        /// before AttachCubeBrowser is not passed on by attaching.
        /// </summary>
        public List<CalcMemberInfo> CalculatedMembers
        {
            get { return _calculatedMembers; }
            set
            {
                _calculatedMembers = value;
                _cubeBrowserCtrl.Do(c => c.CalculatedMembers = value);
            }
        }

        List<CalculatedNamedSetInfo> _calculatedNamedSets;

        public List<CalculatedNamedSetInfo> CalculatedNamedSets
        {
            get { return _calculatedNamedSets; }
            set
            {
                _calculatedNamedSets = value;
                _cubeBrowserCtrl.Do(c => c.CalculatedNamedSets = value);
            }
        }

        /// <summary>
        /// Returns the first definition with this name, or null when there is no list or no match;
        /// RefreshCalculationItemsImpl removes items whose lookup gives null.
        /// </summary>
        CalculationInfoBase GetCalculatedMember(string name)
        {
            if (CalculatedMembers == null)
                return null;
            return CalculatedMembers.FirstOrDefault(info => info.Name == name);
        }

        CalculationInfoBase GetCalculatedNamedSet(string name)
        {
            if (CalculatedNamedSets == null)
                return null;
            return CalculatedNamedSets.Cast<CalculationInfoBase>().FirstOrDefault(info => info.Name == name);
        }

        /// <summary>
        /// True when any row or column item uses the hierarchy: a hierarchy item with that unique
        /// name, a level item of that hierarchy, or a named set whose expression contains the name.
        /// For example, "[Product].[Color]" matches a set "TopCount([Product].[Color].Members, 5)"
        /// by substring. A named set's expression is read only when its UserData is an
        /// InfoBaseTreeNode.
        /// </summary>
        private static bool FindDuplicateHierarchy(IEnumerable<AreaItemControl> tableItems, string uniqueHier)
        {
            var find = false;

            foreach (var item in tableItems)
            {
                var hier = item as Hierarchy_AreaItemControl;
                var lev = item as Level_AreaItemControl;
                var ns = item as NamedSet_AreaItemControl;
                var expr = string.Empty;
                if (ns != null)
                {
                    var nt = ns.UserData as InfoBaseTreeNode;
                    if (nt != null)
                    {
                        var info = nt.Info as NamedSetInfo;
                        if (info != null)
                            expr = info.Expression;
                    }
                }

                if (hier != null && hier.Hierarchy.UniqueName == uniqueHier)
                    find = true;

                if (lev != null && lev.Level.HierarchyUniqueName == uniqueHier)
                    find = true;

                if (ns != null && !string.IsNullOrEmpty(expr) && expr.Contains(uniqueHier))
                    find = true;

                if (find)
                    break;
            }

            return find;
        }

       

        /// <summary>
        /// Возвращает фильтры, которые необходимо расположить в условии where
        /// </summary>
        /// <param name="isWhere"></param>
        /// <returns></returns>
        public List<Filtered_AreaItemWrapper> GetFiltersFromWhere(bool isWhere)
        {
            // The row and column items are put together to test each filter's hierarchy against
            // both table axes.
            var tableItems = m_RowsAreaContainer.Items;

            if (tableItems == null)
                tableItems = m_ColumnsAreaContainer.Items;
            else
                tableItems.AddRange(m_ColumnsAreaContainer.Items);


            var list = new List<Filtered_AreaItemWrapper>();
            var list2 = new List<Filtered_AreaItemWrapper>();
            foreach (var item in m_FilterAreaContainer.Items)
            {
                var hier = item as Hierarchy_AreaItemControl;
                var lev = item as Level_AreaItemControl;

                string uniqueHier = string.Empty;

                if (hier != null)
                    uniqueHier = hier.Hierarchy.UniqueName;
                if (lev != null)
                    uniqueHier = lev.Level.HierarchyUniqueName;

                var find = FindDuplicateHierarchy(tableItems, uniqueHier);

                var filterItem = item as FilteredItemControl;
                if (filterItem != null && filterItem.FilteredWrapper != null)
                {
                    // A filter item counts only when its members filter is used and its set text
                    // is not empty.
                    if (filterItem.FilteredWrapper.CompositeFilter.MembersFilter.IsUsed && !String.IsNullOrEmpty(filterItem.FilteredWrapper.CompositeFilter.MembersFilter.FilterSet))
                    {
                        list2.Add(filterItem.FilteredWrapper);

                        if (!find)
                            list.Add(filterItem.FilteredWrapper);
                    }
                }
            }
            if (!isWhere)
                return list2;
            return list;
        }

        /// <summary>
        /// Takes the named sets from the attached browser's cube, or an empty list when there is no
        /// browser, cube info or set list. Null calculation lists become empty lists. Only the
        /// global subcube is passed, not SubCubeLocal.
        /// </summary>
        private QueryBuilderParameters CreateBuilderParameters()
        {
            List<NamedSetInfo> namedSetInfos;
            if (_cubeBrowserCtrl == null || _cubeBrowserCtrl.CubeInfo == null || _cubeBrowserCtrl.CubeInfo.NamedSets == null)
            {
                namedSetInfos = new List<NamedSetInfo>();
            }
            else
            {
                namedSetInfos = _cubeBrowserCtrl.CubeInfo.NamedSets;
            }

            return
                new QueryBuilderParameters()
                {
                    CubeName = Cube.Return(c => c.Name, null),
                    SubCube = SubCubeGlobal,
                    MdxDesignerSetting = DesignerSetting,
                    AreaWrappersRows = m_RowsAreaContainer.GetItemWrappers(),
                    AreaWrappersColumns = m_ColumnsAreaContainer.GetItemWrappers(),
                    AreaWrappersFilter = m_FilterAreaContainer.GetItemWrappers(),
                    AreaWrappersData = m_DataAreaContainer.GetItemWrappers(),
                    CalculatedMembers = CalculatedMembers ?? new List<CalcMemberInfo>(),
                    CalculatedNamedSets = CalculatedNamedSets ?? new List<CalculatedNamedSetInfo>(),
                    NamedSets = namedSetInfos
                };
        }

        public string GenerateMdxQuery()
        {
            return GenerateMdxQuery(_queryTransform);
        }

        internal string GenerateMdxQuery(QueryTransform queryTransform)
        {
            return
                QueryBuilder.BuildQuery(CreateBuilderParameters(), queryTransform);
        }

        /// <summary>
        /// Builds from a saved layout instead of the areas, with no named sets and no transform.
        /// The builder kind still comes from this control's DesignerSetting, while the parameters
        /// carry the layout's setting.
        /// </summary>
        public string GenerateMdxQuery(MdxLayoutWrapper layout)
        {
            var mdxBuilderParameters = new QueryBuilderParameters()
                                           {
                                               CubeName = layout.CubeName,
                                               SubCube = layout.SubCubeGlobal,
                                               MdxDesignerSetting = layout.DesignerSetting,
                                               AreaWrappersRows = layout.Rows,
                                               AreaWrappersColumns = layout.Columns,
                                               AreaWrappersFilter = layout.Filters,
                                               AreaWrappersData = layout.Data,
                                               CalculatedMembers = layout.CalculatedMembers,
                                               CalculatedNamedSets = layout.CalculatedNamedSets
                                           };

            return QueryBuilder.BuildQuery(mdxBuilderParameters, null);
        }

        public List<string> GetMeasureItemsOrder()
        {
            return m_DataAreaContainer.GetItemWrappers().GetMeasureItemOrder();
        }

        /// <summary>
        /// Трансформация запроса
        /// </summary>
        internal QueryTransform QueryTransform
        {
            get { return _queryTransform; }
            set { _queryTransform = value; }
        }

        /// <summary>
        /// Query is set before QueryChanged is raised, so handlers of both events read the new
        /// text.
        /// </summary>
        internal void GenerateMdxEventQueryChanged()
        {
            Query = GenerateMdxQuery();
            Raise_QueryChanged();
        }

        /// <summary>
        /// Collects filters from filter, rows and columns in that order; the data area is not
        /// included.
        /// </summary>
        public List<FilterDescription> GetFilters()
        {
            var filters = new List<FilterDescription>();
            filters.AddRange(GetFilters(m_FilterAreaContainer));
            filters.AddRange(GetFilters(m_RowsAreaContainer));
            filters.AddRange(GetFilters(m_ColumnsAreaContainer));

            return filters;
        }

        /// <summary>
        /// In the filter area every filtered item is included; in rows and columns only items whose
        /// composite filter is used. Each entry is tagged with its area, and a null area throws
        /// ArgumentNullException.
        /// </summary>
        private List<FilterDescription> GetFilters(PivotAreaContainer area)
        {
            if (area == null)
                throw new ArgumentNullException("area");

            var filters = new List<FilterDescription>();

            foreach (var item in area.Items)
            {
                var filteredControl = item as FilteredItemControl;
                if (filteredControl != null && filteredControl.FilteredWrapper != null)
                {
                    
                    if (area == m_FilterAreaContainer ||  filteredControl.FilteredWrapper.CompositeFilter.IsUsed )
                    {
                        FiltersAreaTypes filterAreaType = FiltersAreaTypes.Filters;
                        if (area == m_ColumnsAreaContainer) filterAreaType = FiltersAreaTypes.Columns;
                        if (area == m_RowsAreaContainer) filterAreaType = FiltersAreaTypes.Rows;
                        filters.Add(new FilterDescription(filteredControl, filterAreaType));
                    }
                }
            }

            return filters;
        }

        // Регистрация событие в момент открытия контекстного меню
        void ctrl_ContextMenuCreated(object sender, EventArgs e)
        {
            // Only menus that already have entries get extended. A hidden separator and hidden
            // move entries are appended and stored per control; the BeforeShowContextMenu handlers
            // show the ones that fit the item's current area. A Values item gets no
            // move-to-filters entry.
            var control = sender as AreaItemControl;
            if (control != null)
            {
                if (control.ContextMenu.Items.Count > 0)
                {
                    // Добавляем сепаратор
                    MenuItemSeparator sep = new MenuItemSeparator();
                    control.ContextMenu.Items.Add(sep);
                    sep.Tag = control;
                    sep.Visibility = Visibility.Collapsed;
                    m_MoveSplitters[control] = sep;

                    // Добавляем пункт контекстного меню в фильтры
                    if (!(control is Values_AreaItemControl))
                    {
                        MenuItem menuMoveToFilters = new MenuItem()
                        {
                            Header = Localization.MdxDesigner_ContextMenu_MoveToFiltersArea,
                            Icon = UriResources.Images.FiltersArea16
                        };
                        control.ContextMenu.Items.Add(menuMoveToFilters);
                        menuMoveToFilters.Tag = control;
                        menuMoveToFilters.Visibility = Visibility.Collapsed;
                        // control.Area is read at click time, so the move starts from wherever the
                        // item is then; MoveItem still rejects targets that do not take the item.
                        menuMoveToFilters.Click += (s, args) => MoveItem(control.Area, control, m_FilterAreaContainer);
                        m_MoveToFilters_MenuItems[control] = menuMoveToFilters;
                    }

                    // Добавляем пункт контекстного меню в строки
                    MenuItem menuMoveToRows = new MenuItem()
                    {
                        Header = Localization.MdxDesigner_ContextMenu_MoveToRowsArea,
                        Icon = UriResources.Images.RowsArea16
                    };
                    control.ContextMenu.Items.Add(menuMoveToRows);
                    menuMoveToRows.Tag = control;
                    menuMoveToRows.Visibility = Visibility.Collapsed;
                    menuMoveToRows.Click += (s, args) => MoveItem(control.Area, control, m_RowsAreaContainer);
                    m_MoveToRows_MenuItems[control] = menuMoveToRows;

                    // Добавляем пункт контекстного меню в столбцы
                    MenuItem menuMoveToColumns = new MenuItem()
                    {
                        Header = Localization.MdxDesigner_ContextMenu_MoveToColumnsArea,
                        Icon = UriResources.Images.ColumnsArea16
                    };
                    control.ContextMenu.Items.Add(menuMoveToColumns);
                    menuMoveToColumns.Tag = control;
                    menuMoveToColumns.Visibility = Visibility.Collapsed;
                    menuMoveToColumns.Click += (s, args) => MoveItem(control.Area, control, m_ColumnsAreaContainer);
                    m_MoveToColumns_MenuItems[control] = menuMoveToColumns;
                }
            }
        }

        /// <summary>
        /// This and the three methods below do nothing for a null item or for a control whose menu
        /// was never extended.
        /// </summary>
        private void ChangeMoveToColumnsVisibility(AreaItemControl item, Visibility type)
        {
            if (item == null)
                return;
            if (m_MoveToColumns_MenuItems.ContainsKey(item))
            {
                m_MoveToColumns_MenuItems[item].Visibility = type;
            }
        }

        private void ChangeMoveToRowsVisibility(AreaItemControl item, Visibility type)
        {
            if (item == null)
                return;
            if (m_MoveToRows_MenuItems.ContainsKey(item))
            {
                m_MoveToRows_MenuItems[item].Visibility = type;
            }
        }

        private void ChangeMoveSplitterVisibility(AreaItemControl item, Visibility type)
        {
            if (item == null)
                return;
            if (m_MoveSplitters.ContainsKey(item))
            {
                m_MoveSplitters[item].Visibility = type;
            }
        }

        private void ChangeMoveToFiltersVisibility(AreaItemControl item, Visibility type)
        {
            if (item == null)
                return;
            if (m_MoveToFilters_MenuItems.ContainsKey(item))
            {
                m_MoveToFilters_MenuItems[item].Visibility = type;
            }
        }

        /// <summary>
        /// Filled by ctrl_ContextMenuCreated and read by the visibility methods, keyed by the item
        /// control that owns the menu.
        /// </summary>
        private readonly Dictionary<AreaItemControl, MenuItem> 
            m_MoveToFilters_MenuItems = new Dictionary<AreaItemControl, MenuItem>();
        private readonly Dictionary<AreaItemControl, MenuItem>
            m_MoveToRows_MenuItems = new Dictionary<AreaItemControl, MenuItem>();
        private readonly Dictionary<AreaItemControl, MenuItem> 
            m_MoveToColumns_MenuItems = new Dictionary<AreaItemControl, MenuItem>();

        private readonly Dictionary<AreaItemControl, MenuItemSeparator>
            m_MoveSplitters = new Dictionary<AreaItemControl, MenuItemSeparator>();

        /// <summary>
        /// Hides the entry for the item's own area and shows the others. A shown entry can still do
        /// nothing: a calculated named set in columns shows move to filters, but CanDragToArea
        /// rejects it.
        /// </summary>
        void m_ColumnsAreaContainer_BeforeShowContextMenu(object sender, AreaItemArgs e)
        {
            ChangeMoveToColumnsVisibility(e.ItemControl, Visibility.Collapsed);
            ChangeMoveToRowsVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveToFiltersVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveSplitterVisibility(e.ItemControl, Visibility.Visible);
        }

        void m_RowsAreaContainer_BeforeShowContextMenu(object sender, AreaItemArgs e)
        {
            ChangeMoveToRowsVisibility(e.ItemControl, Visibility.Collapsed);
            ChangeMoveToColumnsVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveToFiltersVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveSplitterVisibility(e.ItemControl, Visibility.Visible);
        }

        void m_FilterAreaContainer_BeforeShowContextMenu(object sender, AreaItemArgs e)
        {
            ChangeMoveToFiltersVisibility(e.ItemControl, Visibility.Collapsed);
            ChangeMoveToColumnsVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveToRowsVisibility(e.ItemControl, Visibility.Visible);
            ChangeMoveSplitterVisibility(e.ItemControl, Visibility.Visible);
        }

        /// <summary>
        /// Keeps Values items consistent with the data area. When the data area holds fewer than
        /// two items, Values items are removed from rows and columns; when the removed item is a
        /// Values item, the data area is emptied.
        /// </summary>
        private void OnAreaItemRemoved(PivotAreaContainer container, AreaItemControl areaItemControl)
        {
            #region Удалить все Values_Control
            if (container == m_DataAreaContainer && m_DataAreaContainer.Items.Count < 2)
            {
                m_RowsAreaContainer.RemoveItem(FindValuesItem(m_RowsAreaContainer), false);
                m_ColumnsAreaContainer.RemoveItem(FindValuesItem(m_ColumnsAreaContainer), false);
            }
            if (areaItemControl is Values_AreaItemControl)
            {
                m_DataAreaContainer.Clear();
            }
            #endregion

        }

        /// <summary>
        /// Disposes the removed item's cached filter builder before running the Values rules.
        /// </summary>
        void AreaContainer_ItemRemoved(object sender, AreaItemArgs e)
        {
            DeleteFilterWindow(e.ItemControl);
            OnAreaItemRemoved((PivotAreaContainer)sender, e.ItemControl);
        }

        /// <summary>
        /// Unsubscribes the builder and removes it from the helper registry only if it owns the
        /// hierarchy key, since another item's builder may hold that key. It is then disposed and
        /// dropped from the cache; items without a cached builder are ignored.
        /// </summary>
        void DeleteFilterWindow(AreaItemControl key)
        {
            // Удаляем кешированный диалог FilterBuilder
            FilterBuilderControl fbc = _filterCache.GetValueOrDefault(key, null);
            if (fbc == null)
                return;

            fbc.ChoiceControl.MembersForFiltersLoaded -= ChoiceControl_MembersForFiltersLoaded;
            FilterBuilderControl registered;
            if (_helperfiltersDict.TryGetValue(fbc.ChoiceControl.HierarchyUniqueName, out registered) && registered == fbc)
                _helperfiltersDict.Remove(fbc.ChoiceControl.HierarchyUniqueName);

            fbc.Dispose();
            _filterCache.Remove(key);

        }

        /// <summary>
        /// Returns the first Values item in the area, or null.
        /// </summary>
        AreaItemControl FindValuesItem(PivotAreaContainer container)
        {
            if (container == null)
                return null;

            var item =
                container.Items.OfType<Values_AreaItemControl>().FirstOrDefault();
            return item;
        }

        /// <summary>
        /// Clears the calculation lists and sets them to null through their setters, which also
        /// pass null to the attached browser. It then empties the areas, disposes all filter
        /// builders and empties and releases the layout root.
        /// </summary>
        public void Dispose()
        {
            if (CalculatedNamedSets != null)
                CalculatedNamedSets.Clear();
            CalculatedNamedSets = null;

            if (CalculatedMembers != null)
                CalculatedMembers.Clear();
            CalculatedMembers = null;

            if (m_FilterAreaContainer != null)
                m_FilterAreaContainer.Clear();
            if (m_RowsAreaContainer != null)
                m_RowsAreaContainer.Clear();
            if (m_ColumnsAreaContainer != null)
                m_ColumnsAreaContainer.Clear();
            if (m_DataAreaContainer != null)
                m_DataAreaContainer.Clear();

            ClearFilterWindows();


            if (m_LayoutRoot != null)
                m_LayoutRoot.Children.Clear();
            m_LayoutRoot = null;
        }


        /// <summary>
        /// ItemsListChanged is detached during the clearing so the query is not regenerated for
        /// each removal, then attached again. Calculation lists are cleared in place, not replaced.
        /// </summary>
        public void Clear()
        {
            m_FilterAreaContainer.ItemsListChanged -= AreaContainer_ItemsListChanged;
            m_RowsAreaContainer.ItemsListChanged -= AreaContainer_ItemsListChanged;
            m_ColumnsAreaContainer.ItemsListChanged -= AreaContainer_ItemsListChanged;
            m_DataAreaContainer.ItemsListChanged -= AreaContainer_ItemsListChanged;

            if (CalculatedNamedSets != null)
                CalculatedNamedSets.Clear();
            if (CalculatedMembers != null)
                CalculatedMembers.Clear();

            m_FilterAreaContainer.Clear();
            m_RowsAreaContainer.Clear();
            m_ColumnsAreaContainer.Clear();
            m_DataAreaContainer.Clear();

            Query = string.Empty;
            HasChanges = false;

            ClearFilterWindows();

            m_FilterAreaContainer.ItemsListChanged += AreaContainer_ItemsListChanged;
            m_RowsAreaContainer.ItemsListChanged += AreaContainer_ItemsListChanged;
            m_ColumnsAreaContainer.ItemsListChanged += AreaContainer_ItemsListChanged;
            m_DataAreaContainer.ItemsListChanged += AreaContainer_ItemsListChanged;
        }

        /// <summary>
        /// Unregisters the helper builders first, then disposes every cached builder.
        /// </summary>
        private void ClearFilterWindows()
        {
            ClearHelperFilters();
            foreach (var filter in _filterCache.Values)
            {
                filter.Dispose();
            }
            _filterCache.Clear();
        }

        /// <summary>
        /// Captions are synced with the current Cube before items are built, so Cube must be set
        /// first. The areas are then rebuilt in the order filter, rows, columns, data.
        /// </summary>
        public void ImportLayout(MdxLayoutWrapper layout)
        {
            #region Синхронизируем описания объектов OLAP
            foreach (var wrapper in layout.Filters.Concat(layout.Rows).Concat(layout.Columns).Concat(layout.Data))
            {
                wrapper.SyncCaption(Cube);
            }
            #endregion
            #region Возвращаем на их места

            BuildFromItemWrappers(m_FilterAreaContainer, layout.Filters);
            BuildFromItemWrappers(m_RowsAreaContainer, layout.Rows);
            BuildFromItemWrappers(m_ColumnsAreaContainer, layout.Columns);
            BuildFromItemWrappers(m_DataAreaContainer, layout.Data);
            #endregion
        }

        /// <summary>
        /// Replaces an area's items with controls built from saved wrappers; unknown wrapper types
        /// are skipped and a null list just empties the area. This control's ItemsListChanged
        /// handler is detached meanwhile, so the import does not regenerate the query through it.
        /// </summary>
        public void BuildFromItemWrappers(PivotAreaContainer container, List<AreaItemWrapper> wrappers)
        {
            if (container != null)
            {
                container.ItemsListChanged -= AreaContainer_ItemsListChanged;

                container.Clear();

                if (wrappers != null)
                {
                    foreach (var itemsInfo in wrappers)
                    {
                        AreaItemControl outItem = null;

                        var valuesWrapper = itemsInfo as Values_AreaItemWrapper;
                        if (valuesWrapper != null)
                            outItem = new Values_AreaItemControl();

                        var measure = itemsInfo as Measure_AreaItemWrapper;
                        if (measure != null)
                        {
                            outItem = new Measure_AreaItemControl(measure, UriResources.Images.Measure16);
                        }

                        var cm = itemsInfo as CalculatedMember_AreaItemWrapper;
                        if (cm != null)
                        {
                            outItem = new CalculatedMember_AreaItemControl(cm, UriResources.Images.CustomMeasure16);
                        }

                        var cns = itemsInfo as CalculatedNamedSet_AreaItemWrapper;
                        if (cns != null)
                        {
                            outItem = new CalculateNamedSet_AreaItemControl(cns, UriResources.Images.CustomNamedSet16);
                        }

                        var ns = itemsInfo as NamedSet_AreaItemWrapper;
                        if (ns != null)
                        {
                            outItem = new NamedSet_AreaItemControl(ns, UriResources.Images.NamedSet16);
                        }

                        var lev = itemsInfo as Level_AreaItemWrapper;
                        if (lev != null)
                        {
                            outItem = new Level_AreaItemControl(lev, UriResources.Images.Level_01_16);
                        }

                        var hier = itemsInfo as Hierarchy_AreaItemWrapper;
                        if (hier != null)
                        {
                            outItem = new Hierarchy_AreaItemControl(hier);
                        }

                        var kpi = itemsInfo as Kpi_AreaItemWrapper;
                        if (kpi != null)
                        {
                            // KPI wrappers of a type not listed below keep the generic KPI icon.
                            var icon = UriResources.Images.Kpi16;
                            switch (kpi.Type)
                            {
                                case KpiControlType.Goal:
                                    icon = UriResources.Images.KpiGoal16;
                                    break;
                                case KpiControlType.Status:
                                    icon = UriResources.Images.KpiStatus16;
                                    break;
                                case KpiControlType.Trend:
                                    icon = UriResources.Images.KpiTrend16;
                                    break;
                                case KpiControlType.Value:
                                    icon = UriResources.Images.KpiValue16;
                                    break;
                            }
                            outItem = new Kpi_AreaItemControl(kpi, icon);
                        }
                        if (outItem != null)
                        {
                            container.AddItem(outItem, true);
                            AttachAreaItemControlEvents(outItem);
                        }
                    }
                }

                container.ItemsListChanged += AreaContainer_ItemsListChanged;
            }
        }


        /// <summary>
        /// Finds the item that a new object would conflict with, or null. In data, a measure
        /// matches by unique name, a KPI by name and part, a calculated member by name. In the
        /// other areas, named sets match by name, and hierarchy and level items match by hierarchy:
        /// a hierarchy by its unique name, a level by its parent hierarchy id, a member by its
        /// hierarchy name. So a hierarchy dropped on rows replaces a level item of the same
        /// hierarchy there.
        /// </summary>
        AreaItemControl FindConcurent(PivotAreaContainer container, IMdxSupport info)
        {
            if (container != null && info != null)
            {
                if (container == m_DataAreaContainer)
                {
                    var kpi = info as KpiInfoCustom;
                    var measure = info as MeasureInfo;
                    var cm = info as CalcMemberInfo;
                    var items = container.Items;
                    foreach (var item in items)
                    {
                        Measure_AreaItemControl mc = item as Measure_AreaItemControl;
                        if (mc != null && measure != null && measure.UniqueName == mc.Measure.UniqueName)
                            return item;
                        Kpi_AreaItemControl kc = item as Kpi_AreaItemControl;
                        if (kc != null && kpi != null && kc.Kpi.Name == kpi.Name && kc.Kpi.GetKpiControlType(kc.Kpi.Type) == kpi.Type)
                            return item;
                        CalculatedMember_AreaItemControl cc = item as CalculatedMember_AreaItemControl;
                        if (cc != null && cm != null && cm.Name == cc.CalculatedMember.Name)
                            return item;
                    }
                }
                if (container == m_RowsAreaContainer || container == m_ColumnsAreaContainer || container == m_FilterAreaContainer)
                {
                    var hier = info as HierarchyInfo;
                    var lev = info as LevelInfo;
                    var cns = info as CalculatedNamedSetInfo;
                    var ns = info as NamedSetInfo;
                    var mi = info as MemberData;
                    var items = container.Items;

                    foreach (var item in items)
                    {
                        CalculateNamedSet_AreaItemControl cnsc = item as CalculateNamedSet_AreaItemControl;
                        if (cnsc != null && cns != null && cns.Name == cnsc.CalculatedNamedSet.Name)
                            return item;

                        NamedSet_AreaItemControl nsc = item as NamedSet_AreaItemControl;
                        if (nsc != null && ns != null && ns.Name == nsc.NamedSet.Name)
                            return item;

                        Hierarchy_AreaItemControl hierItem = item as Hierarchy_AreaItemControl;
                        if (hierItem != null)
                        {
                            if (hier != null && hierItem.Hierarchy.UniqueName == hier.UniqueName)
                                return item;
                            if (lev != null && hierItem.Hierarchy.UniqueName == lev.ParentHirerachyId)
                                return item;
                            if (mi != null && hierItem.Hierarchy.UniqueName == mi.HierarchyUniqueName)
                                return item;
                        }
                        Level_AreaItemControl lvlItem = item as Level_AreaItemControl;
                        if (lvlItem != null)
                        {
                            if (hier != null && lvlItem.Level.HierarchyUniqueName == hier.UniqueName)
                                return item;
                            if (lev != null && lvlItem.Level.HierarchyUniqueName == lev.ParentHirerachyId)
                                return item;
                            if (mi != null && lvlItem.Level.HierarchyUniqueName == mi.HierarchyUniqueName)
                                return item;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resets every area's drop flag so the next drag starts with none set.
        /// </summary>
        internal void ClearDropState()
        {
            if (m_RowsAreaContainer != null)
                m_RowsAreaContainer.IsReadyToDrop = false;
            if (m_ColumnsAreaContainer != null)
                m_ColumnsAreaContainer.IsReadyToDrop = false;
            if (m_FilterAreaContainer != null)
                m_FilterAreaContainer.IsReadyToDrop = false;
            if (m_DataAreaContainer != null)
                m_DataAreaContainer.IsReadyToDrop = false;
        }

        #region Drag&Drop

        /// <summary>
        /// Flags areas under the point by node type: measures, KPIs and calculated members flag
        /// only data; hierarchies, levels, dimensions, members and named sets flag rows and
        /// columns, and the filter area too unless the node is a named set. Node types not listed
        /// flag nothing.
        /// </summary>
        internal void OnMetadataDragDelta(DragNodeArgs<DragDeltaEventArgsTarget> e, Point point)
        {
            if ((e.Node is MeasureTreeNode)
                || (e.Node is KpiTreeNode)
                || (e.Node is KpiValueTreeNode)
                || (e.Node is KpiStatusTreeNode)
                || (e.Node is KpiTrendTreeNode)
                || (e.Node is KpiGoalTreeNode)
                || (e.Node is CalculatedMemberTreeNode)
                || (e.Node is NamedSetTreeNode)
                || (e.Node is CalculatedNamedSetTreeNode)
                || (e.Node is DimensionTreeNode)
                || (e.Node is LevelTreeNode)
                || (e.Node is HierarchyTreeNode)
                || (e.Node is MemberLiteTreeNode))
            {
                if (e.Node is MeasureTreeNode
                    || (e.Node is KpiTreeNode)
                    || (e.Node is KpiValueTreeNode)
                    || (e.Node is KpiStatusTreeNode)
                    || (e.Node is KpiTrendTreeNode)
                    || (e.Node is KpiGoalTreeNode)
                    || (e.Node is CalculatedMemberTreeNode))
                {
                    Rect bounds = GetSLBounds(m_DataAreaContainer);
                    if (bounds.Contains(point))
                        m_DataAreaContainer.IsReadyToDrop = true;
                }
                else
                {
                    Rect boundsRows = GetSLBounds(m_RowsAreaContainer);
                    if (boundsRows.Contains(point))
                        m_RowsAreaContainer.IsReadyToDrop = true;
                    Rect boundsColumns = GetSLBounds(m_ColumnsAreaContainer);
                    if (boundsColumns.Contains(point))
                        m_ColumnsAreaContainer.IsReadyToDrop = true;
                    if (!(e.Node is NamedSetTreeNode) && !(e.Node is CalculatedNamedSetTreeNode))
                    {
                        var boundsFilter = GetSLBounds(m_FilterAreaContainer);
                        if (boundsFilter.Contains(point))
                            m_FilterAreaContainer.IsReadyToDrop = true;
                    }
                    
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks calculated items in all areas against the current definition lists and raises
        /// events for removals.
        /// </summary>
        public void RefreshCalculationItems()
        {
            RefreshCalculationItemsImpl(true);
        }

        internal void RefreshCalculationItemsImpl(bool raiseEvents)
        {
            RefreshCalculationItemsImpl(m_FilterAreaContainer, raiseEvents);
            RefreshCalculationItemsImpl(m_RowsAreaContainer, raiseEvents);
            RefreshCalculationItemsImpl(m_ColumnsAreaContainer, raiseEvents);
            RefreshCalculationItemsImpl(m_DataAreaContainer, raiseEvents);
        }

        /// <summary>
        /// Looks up each calculated member or named set by its wrapper's name. Items without a
        /// definition are removed; the others get their caption reset from the wrapper. Removals
        /// wait until after the loop so the item list does not change while it is being enumerated.
        /// </summary>
        internal void RefreshCalculationItemsImpl(PivotAreaContainer area, bool raiseEvents)
        {
            if (area != null)
            {
                var items = new List<AreaItemControl>();

                foreach (var item in area.Items)
                {
                    var icc = item as InfoItemControl;
                    if (icc != null)
                    {
                        var wrapper = icc.Wrapper as Calculated_AreaItemWrapper;
                        if (wrapper != null)
                        {
                            CalculationInfoBase info = null;
                            if (wrapper is CalculatedMember_AreaItemWrapper)
                            {
                                info = GetCalculatedMember(wrapper.Name);
                            }

                            if (wrapper is CalculatedNamedSet_AreaItemWrapper)
                            {
                                info = GetCalculatedNamedSet(wrapper.Name);
                            }

                            if (info == null)
                            {
                                items.Add(item);

                            }
                            else
                            {
                                icc.Caption = wrapper.Caption;
                            }
                        }
                    }
                }                

                foreach (var item in items)
                {
                    area.RemoveItem(item, raiseEvents);
                }
            }
        }


        public void RefreshCalculationItems(PivotAreaContainer area)
        {
            RefreshCalculationItemsImpl(area, true);
        }

        bool _isDesignerEnabled = false;

        /// <summary>
        /// The setter pushes the value to all four areas.
        /// </summary>
        public bool IsDesignerEnabled
        {
            get { return _isDesignerEnabled; }
            set
            {
                _isDesignerEnabled = value;
                foreach (var area in EnumerateAreaContainers())
                    area.IsContainerEnabled = _isDesignerEnabled;
            }
        }


        internal virtual void OnBeforeAreasQueryDesignerChange(AreasQueryDesignerChangeEventArgs e)
        {
            var hand = BeforeAreasQueryDesignerChange;
            if (hand != null) hand(this, e);
        }

        internal virtual void OnAfterAreasQueryDesignerChange(AreasQueryDesignerChangeEventArgs e)
        {
            var hand = AfterAreasQueryDesignerChange;
            if (hand != null) hand(this, e);
        }

        /// <summary>
        /// Every item reports context menu creation; only filtered items also get the show and
        /// cancel filter events. Calling this twice on one item subscribes twice.
        /// </summary>
        void AttachAreaItemControlEvents(AreaItemControl areaItemControl)
        {
            areaItemControl.ContextMenuCreated += ctrl_ContextMenuCreated;
            var filteredItem = areaItemControl as FilteredItemControl;
            if (filteredItem == null)
                return;
            filteredItem.ShowFilter += FilteredItem_ShowFilter;
            filteredItem.CanceledFilter += FilteredItemCanceledFilter;
            filteredItem.CancelingFilter += FilteredItemCancelingFilter;
        }

        void DetachAreaItemControlEvents(AreaItemControl areaItemControl)
        {
            areaItemControl.ContextMenuCreated -= ctrl_ContextMenuCreated;
            var filteredItem = areaItemControl as FilteredItemControl;
            if (filteredItem == null)
                return;
            filteredItem.ShowFilter -= FilteredItem_ShowFilter;
            filteredItem.CanceledFilter -= FilteredItemCanceledFilter;
            filteredItem.CancelingFilter -= FilteredItemCancelingFilter;
        }

        #region IDrillDownByMentor implementation
        /// <summary>
        /// Adds the item without raising ItemsListChanged, after wiring its events.
        /// </summary>
        internal void IDrillDownByMentor_AddAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl)
        {
            AttachAreaItemControlEvents(areaItemControl);
            container.AddItem(areaItemControl, false);
        }

        internal void IDrillDownByMentor_RemoveAreaItem(PivotAreaContainer container, AreaItemControl areaItemControl)
        {
            DetachAreaItemControlEvents(areaItemControl);
            // As in MoveItem, the drill-by's removal is no delete: for a Values item, which the
            // drill-by puts back, AreaContainer_ItemRemoved would empty the data area. The item's
            // cached filter builder is still disposed.
            container.ItemRemoved -= AreaContainer_ItemRemoved;
            container.RemoveItem(areaItemControl, false);
            container.ItemRemoved += AreaContainer_ItemRemoved;
            DeleteFilterWindow(areaItemControl);
        }
        #endregion
    }
}
