/*
 * Fills a tree of controls with a cube's measure groups, measures, dimensions, hierarchies and
 * levels by driving a CubeBrowserItemControlBuilder<T>, which creates, labels and attaches each
 * item. Build picks the branches from DataType flags. Children of measure groups, dimensions and
 * hierarchies are loaded lazily. A placeholder child marks the node as expandable, and the real
 * build is stored as an Action in an attached property on that node. Opening the node runs
 * EnsureLoaded, which uses up that action and replaces the placeholder with the real children.
 * Display folders become nested folder items through FolderBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using garsaNex.Core;
using garsaNex.Core.Extensions;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Строит дерево метаданных куба
    /// </summary>
    internal static class CubeBrowserBuilder
    {
        /// <summary>
        /// Pending child loader for each item; null means the item has nothing left to load.
        /// </summary>
        private static readonly DependencyProperty LoadActionProperty = DependencyProperty.RegisterAttached("LoadAction", typeof(Action), typeof(CubeBrowserBuilder), new PropertyMetadata(null));
        
        private static void SetLoadAction(DependencyObject element, Action value)
        {
            element.SetValue(LoadActionProperty, value);
        }

        private static Action GetLoadAction(DependencyObject element)
        {
            return (Action)element.GetValue(LoadActionProperty);
        }
        
        public static void Build<T>(CubeDefInfo cubeDefInfo, CubeBrowserItemControlBuilder<T> controlBuilder, DataType type) where T: Control, new()
        {
            CubeBrowserBuilderImpl<T> builder = new CubeBrowserBuilderImpl<T>(cubeDefInfo, controlBuilder, type);
            builder.Build();
        }

        /// <summary>
        /// Reads the pending loader and clears it before running it, so the children are built at
        /// most once even if the node is opened again or this is called directly before opening; an
        /// item without a loader is left as it is.
        /// </summary>
        public static void EnsureLoaded<T>(T item) where T : Control, new()
        {
            var action = GetLoadAction(item);
            SetLoadAction(item, null);
            if (action != null)
                action.Invoke();
        }

        private class CubeBrowserBuilderImpl<T> where T : Control, new()
        {
            private readonly CubeBrowserItemControlBuilder<T> _controlBuilder;
            private readonly CubeDefInfo _cubeDefInfo;
            private DataType _type;

            public CubeBrowserBuilderImpl(CubeDefInfo cubeDefInfo, CubeBrowserItemControlBuilder<T> controlBuilder, DataType type)
            {
                _cubeDefInfo = cubeDefInfo;
                _controlBuilder = controlBuilder;
                _type = type;
            }

            /// <summary>
            /// Measures are added first, then dimensions. Example: Dimension|Hierarchy gives
            /// dimensions with lazily loaded hierarchies but no levels, Dimension alone gives flat
            /// dimension items, and Hierarchy or Level without Dimension adds nothing.
            /// </summary>
            public void Build()
            {
                if ((_type & DataType.Measure) != 0)
                    BuildMeasureImp();

                if ((_type & DataType.Dimension) != 0)
                {
                    if ((_type & DataType.Hierarchy) != 0)
                        BuildDimensionsHierarhiesImpl((_type & DataType.Level) != 0);
                    else
                        BuildDimensionsImpl();
                }
            }

            /// <summary>
            /// Skips the Measures dimension, whose content the measure branch shows instead.
            /// </summary>
            IEnumerable<DimensionInfo> GetDimensions()
            {
                return _cubeDefInfo.Dimensions.Where(d => d.DimensionType != DimensionInfoTypeEnum.Measures);
            }


            IEnumerable<MeasureInfo> GetMeasures()
            {
                return _cubeDefInfo.Measures;
            }



            #region Measures Members

            /// <summary>
            /// Visible groups holding at least one measure become top-level items whose measures
            /// load on first open. Measures with no group are then added at once under their
            /// display folders at the root. One FolderBuilder serves all of them, so ungrouped
            /// measures with the same folder path share one folder item.
            /// </summary>
            void BuildMeasureImp()
            {
                var folderBuilder = new FolderBuilder();
                foreach (var groupInfo in _cubeDefInfo.MeasureGroups.Where(g => g.IsVisible && g.Measures.Any()).OrderBy(g => g))
                {
                    var groupItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(groupItem, groupInfo.Caption, UriResources.Images.MeasuresFolder16);
                    _controlBuilder.AddItem(groupItem);
                    BuildMeasure(groupInfo, groupItem);
                }

                foreach (var measureInfo in GetMeasures().Where(m => string.IsNullOrEmpty(m.MeasureGroup)).OrderBy(m => m))
                {
                    var measureItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(measureItem, measureInfo.Caption, OlapInfoIconHelper.GetIcon(measureInfo));
                    _controlBuilder.InitializeInfoBase(measureItem, measureInfo);
                    // No folder parent stands for the root: with an empty display folder the
                    // measure goes straight there.
                    T folderItem = folderBuilder.GetFolder(_controlBuilder, measureInfo.DisplayFolder, null);
                    if (folderItem == null)
                        _controlBuilder.AddItem(measureItem);
                    else
                        _controlBuilder.AddItem(folderItem, measureItem);
                }
            }

            private void BuildMeasure(MeasureGroupInfo groupInfo, T groupItem)
            {
                if (!groupInfo.Measures.Any())
                    return;
                // Empty child so the group shows as expandable before its measures exist;
                // BuildMeasuresImpl clears it away on first open.
                _controlBuilder.AddItem(groupItem, _controlBuilder.CreateItem());
                Action loadAction = () => BuildMeasuresImpl(groupInfo, groupItem);
                SetLoadAction(groupItem, loadAction);
                _controlBuilder.InvokeOnOpen(groupItem, () => EnsureLoaded(groupItem));
            }

            private void BuildMeasuresImpl(MeasureGroupInfo groupInfo, T groupItem)
            {
                // Removes the placeholder that BuildMeasure added.
                _controlBuilder.ClearItems(groupItem);
                // A new FolderBuilder for each group keeps folder caching inside this group,
                // because its keys are paths that do not include the parent.
                var folderBuilder = new FolderBuilder();
                // The group holds measure names, sorted here as strings and then looked up as
                // MeasureInfo in the cube definition.
                foreach (string measureName in groupInfo.Measures.OrderBy(h => h))
                {
                    var measureInfo = _cubeDefInfo.GetMeasure(measureName);
                    var measureItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(measureItem, measureInfo.Caption, OlapInfoIconHelper.GetIcon(measureInfo));
                    _controlBuilder.InitializeInfoBase(measureItem, measureInfo);
                    // Because groupItem is the fallback parent, a measure with no display folder
                    // goes straight under the group, so the two-argument AddItem always has a
                    // parent.
                    T folderItem = folderBuilder.GetFolder(_controlBuilder, measureInfo.DisplayFolder, groupItem);
                    _controlBuilder.AddItem(folderItem, measureItem);
                }
            }
            #endregion

            #region Dimensions Members
            /// <summary>
            /// Each non-measure dimension becomes a top-level item; its hierarchies, and their
            /// levels when withLevels is set, are deferred until the item is opened.
            /// </summary>
            private void BuildDimensionsHierarhiesImpl(bool withLevels)
            {
                foreach (var dimensionInfo in GetDimensions().OrderBy(d => d))
                {
                    var dimensionItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(dimensionItem, dimensionInfo.Caption, OlapInfoIconHelper.GetIcon(dimensionInfo));
                    _controlBuilder.InitializeInfoBase(dimensionItem, dimensionInfo);
                    _controlBuilder.AddItem(dimensionItem);
                    BuildHierarchies(dimensionInfo, dimensionItem, withLevels);
                }
            }

            /// <summary>
            /// Flat dimension items with no children and no lazy loading.
            /// </summary>
            private void BuildDimensionsImpl()
            {
                foreach (var dimenstionInfo in GetDimensions().OrderBy(d => d))
                {
                    var dimensionItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(dimensionItem, dimenstionInfo.Caption, OlapInfoIconHelper.GetIcon(dimenstionInfo));
                    _controlBuilder.InitializeInfoBase(dimensionItem, dimenstionInfo);
                    _controlBuilder.AddItem(dimensionItem);
                }
            }
            #endregion

            #region Hierarchies Members

            /// <summary>
            /// Runs on the first open of a dimension: drops the placeholder, adds each hierarchy
            /// under its display folder inside the dimension, and when withLevels is set prepares
            /// each hierarchy for lazy level loading.
            /// </summary>
            private void BuildHierarchiesImpl(DimensionInfo dimensionInfo, T item, bool withLevels)
            {
                _controlBuilder.ClearItems(item);
                var folderBuilder = new FolderBuilder();
                foreach (var hierarchyInfo in dimensionInfo.Hierarchies.OrderBy(h => h))
                {
                    var hierItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(hierItem, hierarchyInfo.Caption, OlapInfoIconHelper.GetIcon(hierarchyInfo));
                    _controlBuilder.InitializeInfoBase(hierItem, hierarchyInfo);
                    T folderItem = folderBuilder.GetFolder(_controlBuilder, hierarchyInfo.DisplayFolder, item);
                    _controlBuilder.AddItem(folderItem, hierItem);
                    if (withLevels)
                        BuildLevels(hierarchyInfo, hierItem);
                }
            }

            private void BuildLevels(HierarchyInfo hierarchyInfo, T item)
            {
                // Uses the same placeholder and deferred loader as measure groups, one level down;
                // a hierarchy without levels gets neither, so it stays a leaf.
                if (!hierarchyInfo.Levels.Any())
                    return;
                _controlBuilder.AddItem(item, _controlBuilder.CreateItem());

                Action loadAction = () => BuildLevelsImp(hierarchyInfo, item);
                SetLoadAction(item, loadAction);
                _controlBuilder.InvokeOnOpen(item, () => EnsureLoaded(item));
            }

            private void BuildLevelsImp(HierarchyInfo hierarchyInfo, T item)
            {
                _controlBuilder.ClearItems(item);
                // Levels keep the order the hierarchy gives them, unlike the sorted lists above.
                foreach (var levelInfo in hierarchyInfo.Levels)
                {
                    var levelItem = _controlBuilder.CreateItem();
                    _controlBuilder.InitializeItem(levelItem, levelInfo.Caption, OlapInfoIconHelper.GetIcon(levelInfo));
                    _controlBuilder.InitializeInfoBase(levelItem, levelInfo);
                    _controlBuilder.AddItem(item, levelItem);
                }
            }

            private void BuildHierarchies(DimensionInfo dimensionInfo, T item, bool withLevels)
            {
                if (!dimensionInfo.Hierarchies.Any())
                    return;
                _controlBuilder.AddItem(item, _controlBuilder.CreateItem());
                
                // The closure captures withLevels so the deferred build still knows whether to
                // nest levels.
                Action loadAction = () => BuildHierarchiesImpl(dimensionInfo, item, withLevels);
                SetLoadAction(item, loadAction);
                _controlBuilder.InvokeOnOpen(item, () => EnsureLoaded(item));
            }

            #endregion

            /// <summary>
            /// Turns backslash-separated display folder paths into nested folder items, creating
            /// each missing segment once and caching it by its cumulative path. Example: "A\B"
            /// under parent P stores keys "A" and "A\B"; a later "A\C" reuses folder A and only
            /// creates C.
            /// </summary>
            private class FolderBuilder
            {
                private readonly Dictionary<string, T> _folders = new Dictionary<string, T>();

                /// <summary>
                /// Returns the item a child should be added to: parent itself when the path is
                /// empty (a null parent then stands for the root), otherwise the deepest folder of
                /// the path.
                /// </summary>
                public T GetFolder(CubeBrowserItemControlBuilder<T> builder, string displayPath, T parent)
                {
                    if (string.IsNullOrEmpty(displayPath))
                        return parent;
                    // A direct hit on the full path skips splitting. Paths with doubled or edge
                    // separators miss here, because stored keys are rebuilt from non-empty
                    // segments, but the loop below still finds those folders.
                    T folder = _folders.GetValueOrDefault(displayPath, default(T));
                    if (folder != null)
                        return _folders[displayPath];

                    // Empty segments are dropped, so "A\\B" gives the parts "A" and "B".
                    string[] splits = displayPath.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    T parentItem = parent;
                    string parentPath = "";

                    foreach (string s in splits)
                    {
                        // Builds the cumulative key without a leading separator, so the first
                        // segment is stored as "A" and not "\A".
                        parentPath += parentPath.IsNullOrEmpty() ? s : "\\" + s;
                        folder = _folders.GetValueOrDefault(parentPath, default(T));
                        if (folder == null)
                        {
                            folder = builder.CreateItem();
                            builder.InitializeItem(folder, s, UriResources.Images.Folder16);
                            if (parentItem == null)
                                builder.AddItem(folder);
                            else
                                builder.AddItem(parentItem, folder);
                            _folders[parentPath] = folder;
                        }
                        // Whether found or new, the folder becomes the parent of the next segment.
                        parentItem = folder;
                    }

                    return parentItem;
                }

            }
        }
    }
}
