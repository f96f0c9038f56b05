/*
 * Reorders an already converted CellSetData in place. It can first move each axis's positions into
 * a given measure order, then it rebuilds each axis so that every member follows its parent and
 * siblings can be ordered by caption or Key0. Each reordering returns an int array whose entry i
 * is the new index of old position i, and RearrangeCells applies that array to the rows or columns
 * of the cell matrix so the cells stay aligned with the positions. NewAxisSort groups members per
 * hierarchy under the composite key of the members before them and orders each group with
 * MemberPositionList, whose caches track indexes during inserts; GetLastPositions then walks those
 * groups depth first to emit full positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core.Extensions;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting;
using Axis = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.Axis;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    public class CellSetLinkToParentSorter
    {
        /// <summary>
        /// Pairs one member of a position with its composite Key, which joins the unique names of
        /// this member and all earlier ones with "+". ParentKey is built the same way, except that
        /// the last slot holds the parent's unique name. Depth, Key0 and caption are read from the
        /// wrapped member.
        /// </summary>
        private class MemberPositionDescription
        {
            private readonly WrapperAnalysisMember _member;

            public String Key { get; set; }

            public String ParentKey { get; set; }

            public Int64 LevelDepth
            {
                get
                {
                    return _member.LevelDepth;
                }
            }

            public Object Key0
            {
                get
                {
                    return _member.Key0;
                }
            }

            public String Caption
            {
                get
                {
                    return _member.Caption;
                }
            }

            public MemberPositionDescription(WrapperAnalysisMember member)
            {
                _member = member;
            }
        }

        /// <summary>
        /// A list that also keeps a Key-to-index cache and a ParentKey-to-child-Key map. Add and
        /// Insert hide the base methods rather than override them, so only calls made through a
        /// MemberPositionList reference keep both maps in step, and any other mutating List method
        /// leaves them stale.
        /// </summary>
        private class MemberPositionList : List<MemberPositionDescription>
        {
            public new void Add(MemberPositionDescription item)
            {
                // Stored before base.Add, so Count is exactly the index the item is about to get.
                // A repeated Key overwrites its earlier index, and the parent map keeps only the
                // most recently added child for each parent.
                _cache[item.Key] = Count;
                _mapParentKeyToChildKey[item.ParentKey] = item.Key;

                base.Add(item);
            }

            public new void Insert(int index, MemberPositionDescription item)
            {
                // пересчитываем _cache - если ключ равен или больше чем index - то увеличиваем значение на 1;
                var localCacheCopy = new Dictionary<String, Int32>(_cache);

                // Loops over a copy because the loop writes to _cache. For example, inserting at 1
                // into [A:0, B:1, C:2] moves B to 2 and C to 3, and the new item then takes 1.
                localCacheCopy.ForEach(p =>
                {
                    if (p.Value >= index)
                        _cache[p.Key] += 1;
                });

                _cache[item.Key] = index;
                _mapParentKeyToChildKey[item.ParentKey] = item.Key;

                base.Insert(index, item);
            }

            /// <summary>
            /// Returns -1 when the key has never been added.
            /// </summary>
            internal int GetIndex(string key)
            {
                int result = -1;
                if (_cache.ContainsKey(key))
                    result = _cache[key];
                return result;
            }

            internal Boolean ContainsKey(String keyParent)
            {
                return _cache.ContainsKey(keyParent);
            }

            public Boolean HasChild(String key)
            {
                return _mapParentKeyToChildKey.ContainsKey(key);
            }

            /// <summary>
            /// Gives the index of the child most recently added or inserted under this parent key.
            /// It throws if there is no such child, so callers check HasChild first.
            /// </summary>
            public Int32 GetIndexChild(String key)
            {
                var keyChild = _mapParentKeyToChildKey[key];
                return _cache[keyChild];
            }

            /// <summary>
            /// Throws KeyNotFoundException for an unknown key, so callers check ContainsKey first.
            /// </summary>
            public MemberPositionDescription GetMember(String keyParent)
            {
                return this[_cache[keyParent]];
            }

            private readonly Dictionary<String, Int32> _cache = new Dictionary<String, Int32>();

            private readonly Dictionary<string, string> _mapParentKeyToChildKey = new Dictionary<string, string>();
        }

        /// <summary>
        /// Changes customCellSetData and returns the same object. Measure ordering runs only when
        /// orderMeasures is non-null and its count is not one; an empty list keeps the original
        /// order, because every position then ranks -1 and OrderBy is stable. The structural sort
        /// then runs on every axis that has positions. A null or empty sorting list still gives
        /// parent-then-child order, just without any caption or Key0 ordering.
        /// </summary>
        public static CellSetData Sort(CellSetData customCellSetData,
            List<SortingHierarchyDescription> sortingColumns,
            List<SortingHierarchyDescription> sortingRows,
            List<String> orderMeasures)
        {
            int[] rows = null;
            int[] columns = null;

            if (orderMeasures != null && orderMeasures.Count != 1)
            {
                if ((customCellSetData.Rows != null) && (customCellSetData.Rows.AnalysisPositions != null))
                {
                    rows = SetOrderMeasuresAxis(customCellSetData.Rows, orderMeasures);
                }
                if (rows != null)
                {
                    // Rows are moved while the column map is null, and the reverse below, so each
                    // call changes only one dimension of the matrix.
                    RearrangeCells(customCellSetData.Cells, rows, null);
                }
                if ((customCellSetData.Columns != null) && (customCellSetData.Columns.AnalysisPositions != null))
                {
                    columns = SetOrderMeasuresAxis(customCellSetData.Columns, orderMeasures);
                }
                if (columns != null)
                {
                    RearrangeCells(customCellSetData.Cells, null, columns);
                }
            }

            int[] sortedRows = null;
            int[] sortedColumns = null;
            if ((customCellSetData.Rows != null) && (customCellSetData.Rows.AnalysisPositions != null))
            {
                sortedRows = NewAxisSort(customCellSetData.Rows, sortingRows);
            }
            if ((customCellSetData.Columns != null) && (customCellSetData.Columns.AnalysisPositions != null))
            {
                sortedColumns = NewAxisSort(customCellSetData.Columns, sortingColumns);
            }
            if (sortedRows != null || sortedColumns != null)
                RearrangeCells(customCellSetData.Cells, sortedRows, sortedColumns);
            return customCellSetData;
        }

        /// <summary>
        /// Ranks each position by the index in orderMeasures of the first member whose unique name
        /// matches, either exactly or after dropping a leading "[Measures]." prefix. Positions with
        /// no match rank -1 and move to the front, and ties keep their original order because
        /// OrderBy is stable. For orderMeasures ["[Sales]", "[Cost]"] with P0 = [Measures].[Cost]
        /// and P1 = [Measures].[Sales], the new order is P1, P0 and the returned map is [1, 0].
        /// </summary>
        private static int[] SetOrderMeasuresAxis(
            Axis currentAxis,
            List<String> orderMeasures)
        {
            int index(List<WrapperAnalysisMember> data)
            {
                var uniqueNamesListCurrent = data.Select(p => p.UniqueName);

                foreach (string item in uniqueNamesListCurrent)
                {
                    int columnIndex = orderMeasures.IndexOf(item);

                    if (columnIndex == -1)
                    {
                        if (item.StartsWith("[Measures]."))
                        {
                            columnIndex = orderMeasures.IndexOf(item.Substring("[Measures].".Length));
                        }
                    }

                    if (columnIndex != -1)
                        return columnIndex;

                }

                return -1;
            }

            var orderedColumns =
                currentAxis.AnalysisPositions
                .OrderBy(index)
                .ToList();

            //Сопоставленние старой позиции новой
            var mapOrderedPustions = new Dictionary<List<WrapperAnalysisMember>, Int32>();
            var mapOrderedPustionsValue = new Dictionary<List<WrapperAnalysisMember>, Int32>();

            // Positions are matched by list reference, since List<T> keeps default reference
            // equality. The result holds, at index i, the new index of old position i.
            for (int i = 0; i < orderedColumns.Count; i++)
            {
                mapOrderedPustions.Add(currentAxis.AnalysisPositions[i], i);
                mapOrderedPustionsValue.Add(orderedColumns[i], i);
            }

            var targetMapOrderedPustions = new Int32[mapOrderedPustions.Count];

            foreach (var item in mapOrderedPustions)
            {
                var sourcePosition = item.Value;
                var targePosition = mapOrderedPustionsValue[item.Key];

                targetMapOrderedPustions[sourcePosition] = targePosition;
            }

            // The axis is replaced here, before the caller moves the cells with the returned map.
            currentAxis.AnalysisPositions = orderedColumns;

            return targetMapOrderedPustions;
        }

        /// <summary>
        /// Applies old-to-new index maps: row i of the matrix moves to rows[i], and within each row
        /// the cell in column j moves to columns[j]. For example, rows [1, 0] swaps two rows. It
        /// does nothing when there is no cell matrix, and either map may be null to leave that
        /// dimension as it is.
        /// </summary>
        private static void RearrangeCells(Cells cells, int[] rows, int[] columns)
        {
            if (cells.MatrixCells == null)
                return;

            if (rows != null)
            {
                // The loop runs over rows.Length, so the matrix needs at least that many rows, and
                // every slot of temp is filled only when the map is a permutation.
                var temp = new List<Cell>[rows.Length];
                for (int i = 0; i < rows.Length; i++)
                {
                    var value = cells.MatrixCells[i];
                    temp[rows[i]] = value;
                }
                cells.MatrixCells = temp.ToList();
            }

            if (columns != null)
            {
                for (int i = 0; i < cells.MatrixCells.Count; i++)
                {
                    var currentRow = cells.MatrixCells[i];
                    // Sized from the row itself, so columns has to be a permutation of that row's
                    // column indexes.
                    var newCells = new Cell[currentRow.Count];

                    for (int j = 0; j < columns.Length; j++)
                    {
                        newCells[columns[j]] = currentRow[j];
                    }

                    cells.MatrixCells[i] = newCells.ToList();
                }
            }
        }

        /// <summary>
        /// For each hierarchy index, builds groups of members keyed by the composite key of the
        /// preceding members ("" for the first hierarchy). It then orders each group so every
        /// member comes after its parent, and flattens the groups depth first into a new position
        /// list. It needs at least one position and one member per hierarchy in every position,
        /// because groups are indexed by member order and the walk starts at mapOrder[0][""] with
        /// depth sourcePositions[0].Count.
        /// </summary>
        private static int[] NewAxisSort(Axis axis, List<SortingHierarchyDescription> sortingDescription)
        {
            var sourcePositions = axis.AnalysisPositions;

            //В этой структуре сопоставляется значчение атрибута Key на иерархии и позиция элемента в очередной строке или колонке.
            //Ключом является значение Key, значение == мембер. 
            var mapOrder = new Dictionary<int, Dictionary<string, MemberPositionList>>(); //Меняем позицию все строки или все колонки  
            // Maps a composite key to the full positions reached through it. For the last
            // hierarchy it collects every position with that key, and those are what
            // GetLastPositions finally emits.
            var allMembers = new Dictionary<String, List<List<WrapperAnalysisMember>>>();
            // A later description for the same hierarchy replaces an earlier one.
            var sortingHierarchyMap = new Dictionary<String, SortingHierarchyDescription>();

            bool isCustomSorting = sortingDescription != null && sortingDescription.Any();

            if (isCustomSorting)
            {
                foreach (var item in sortingDescription)
                {
                    sortingHierarchyMap[item.HierarchyUniqueName] = item;
                }
            }

            var levelGroups = new Dictionary<int, Dictionary<string, MemberPositionList>>();

            //Формируем Dictionary: уровень иерархии = позиция в текущей оси скаляров, содержащию набор данных с ключом и родительским ключом
            //если предком является _TOTAL (то есть -у атрибута _TOTAL, то он в этом дереве будет лежать под ключом "")
            for (int i = 0; i < axis.Hierarchies.Count; i++)
            {
                levelGroups[i] = new Dictionary<string, MemberPositionList>();
                mapOrder[i] = new Dictionary<string, MemberPositionList>();
            }

            foreach (var sourceItem in sourcePositions)
            {
                var currentKeys = new List<string>();
                var currentParentKeys = new List<String>();
                int indexLevel = 0;
                string prevKey = string.Empty;

                foreach (var member in sourceItem)
                {
                    currentKeys.Add(member.UniqueName);
                    currentParentKeys.Add(member.UniqueName);

                    // For members A, B and C, the keys are "A", "A+B" and "A+B+C" at levels 0, 1
                    // and 2.
                    String currentKey = string.Join("+", currentKeys.ToArray());

                    //Делаем для того чтобы не заносить дублирующий не конечный уровень иерархии элемент
                    if (!allMembers.ContainsKey(currentKey) || (allMembers.ContainsKey(currentKey) && ReferenceEquals(member, sourceItem.Last())))
                    {
                        // Only the last slot is swapped for the parent's unique name and then
                        // restored. For "A+B" where B's parent is P, this gives "A+P", which
                        // matches the Key that P has in the same group.
                        currentParentKeys[currentParentKeys.Count - 1] = member.ParentUniqueNameMemberProperty;
                        String parentKey = String.Join("+", currentParentKeys.ToArray());
                        currentParentKeys[currentParentKeys.Count - 1] = member.UniqueName;

                        //Во все уровни иерархии прокидываем ссылки для всех позиций
                        var mapHierLevel = levelGroups[indexLevel];
                        // Groups are keyed by prevKey, the composite key of the earlier members,
                        // so hierarchy-1 members under A land in levelGroups[1]["A"].
                        if (mapHierLevel.ContainsKey(prevKey))
                        {
                            var members = mapHierLevel[prevKey];
                            //Сопоставить ключу позиции внутри равноуровневого предка (по родительскому значению)

                            members.Add(new MemberPositionDescription(member)
                            {
                                Key = currentKey,
                                ParentKey = parentKey
                            });
                        }
                        else
                        {
                            // The collection initializer calls MemberPositionList.Add, so the
                            // first entry also fills the caches.
                            mapHierLevel[prevKey] = new MemberPositionList
                            {
                                new MemberPositionDescription(member)
                                {
                                    Key = currentKey,
                                    ParentKey = parentKey
                                }
                            };
                        }

                        //Добавляем координату - негде выше - строки - полные
                        if (!allMembers.ContainsKey(currentKey))
                        {
                            allMembers.Add(currentKey,
                                new List<List<WrapperAnalysisMember>>
                            {
                                sourceItem
                            });
                        }
                        else
                        {
                            allMembers[currentKey].Add(sourceItem);
                        }
                    }
                    // Both indexLevel and prevKey advance even when the member was skipped, so
                    // later members still group under the right prefix.
                    indexLevel++;
                    prevKey = currentKey;
                }
            }

            for (int hierarchyIndex = 0; hierarchyIndex < axis.Hierarchies.Count; hierarchyIndex++)
            {
                var group = levelGroups[hierarchyIndex];

                foreach (var item in group)
                {
                    var sortedList =
                        new MemberPositionList();

                    // Registered under the same prefix key that GetLastPositions uses to look the
                    // group up.
                    mapOrder[hierarchyIndex].Add(item.Key, sortedList);

                    //Сортировка внутри одного уровня
                    var orderedPositions = item.Value.OrderBy(p => p.LevelDepth);

                    // Shallower members come first, so a parent is normally placed before its
                    // children; custom sorting only adds a secondary order among members of equal
                    // depth.
                    var source = orderedPositions.ToList();

                    if (isCustomSorting)
                    {
                        var hierarchyUniqueName = axis.Hierarchies[hierarchyIndex].UniqueName;
                        if (sortingHierarchyMap.ContainsKey(hierarchyUniqueName))
                        {
                            // SortByProperty throws InvalidOperationException when the direction
                            // is None or the property is neither Caption nor Key0.
                            source = SortByProperty(orderedPositions, sortingHierarchyMap[hierarchyUniqueName]);
                        }
                    }

                    //Проход
                    for (int positionIndex = 0; positionIndex < source.Count; positionIndex++)
                    {
                        var currentValue = source[positionIndex];

                        if (positionIndex == 0)
                        {
                            sortedList.Add(currentValue);
                            continue;
                        }

                        // Last() is the final element of the list, not the item placed most
                        // recently, so a sibling is appended only when the tail already shares its
                        // parent.
                        if (sortedList.Last().ParentKey == currentValue.ParentKey)
                        {
                            //В текущей области ищем childParent и заносим дополнительно
                            sortedList.Add(currentValue);
                        }
                        else if (sortedList.ContainsKey(currentValue.ParentKey))
                        {
                            //Определить индекс позиции ParentKey и определиться с обходом родительского 
                            var parentPosition = sortedList.GetIndex(currentValue.ParentKey);
                            var parentLevelDepth = sortedList.GetMember(currentValue.ParentKey).LevelDepth;

                            // Skips the run of deeper, already placed descendants after the
                            // parent, so the new item lands after them. With [2020, Q1-2020,
                            // 2021], Q2-2020 starts at index 0, passes Q1-2020 (deeper, with its
                            // parent present) and stops at 2021 (same depth), so it is inserted at
                            // index 2.
                            for (int i = parentPosition + 1; i < sortedList.Count; i++)
                            {
                                var child = sortedList[i];
                                var childAttribute = sortedList.GetMember(child.Key);

                                if (childAttribute.LevelDepth <= parentLevelDepth)
                                    break;

                                if (sortedList.ContainsKey(childAttribute.ParentKey))
                                    parentPosition++;
                                else
                                    break;
                            }

                            sortedList.Insert(parentPosition + 1, currentValue);
                        }
                        else if (sortedList.HasChild(currentValue.Key))
                        {
                            // The item is the parent of something already placed, so it goes just
                            // before that child.
                            int childIndex = sortedList.GetIndexChild(currentValue.Key);
                            sortedList.Insert(childIndex, currentValue);
                        }
                        else
                        {
                            // Neither its parent nor a child of it is present, so the item starts
                            // a new run at the end.
                            sortedList.Add(currentValue);
                        }
                    }
                }
            }
            //Получаем последний уровень иерархии по строкам или колонкам и рекурсивно проходим иерархию до первого уровня

            MemberPositionList lastValues = mapOrder[0][""];
            // Starts at the first hierarchy's only group and recurses once for each further
            // hierarchy, up to the member count of the first position.
            var calculatedSourceItems = GetLastPositions(lastValues, 1, sourcePositions[0].Count, mapOrder, allMembers);

            var mapOrderedPustions = new Dictionary<List<WrapperAnalysisMember>, Int32>();
            var mapOrderedPustionsValue = new Dictionary<List<WrapperAnalysisMember>, Int32>();

            // Builds the same old-to-new map as SetOrderMeasuresAxis. It takes the walk's output
            // count as the number of positions and indexes the original list with it.
            for (int i = 0; i < calculatedSourceItems.Count; i++)
            {
                mapOrderedPustions.Add(sourcePositions[i], i);
                mapOrderedPustionsValue.Add(calculatedSourceItems[i], i);
            }

            var targetMapOrderedPustions = new Int32[mapOrderedPustions.Count];

            foreach (var item in mapOrderedPustions)
            {
                var sourcePosition = item.Value;
                var targePosition = mapOrderedPustionsValue[item.Key];

                targetMapOrderedPustions[sourcePosition] = targePosition;
            }

            axis.AnalysisPositions = calculatedSourceItems;

            return targetMapOrderedPustions;
        }

        /// <summary>
        /// Adds the requested property and direction as a ThenBy on the LevelDepth ordering, so
        /// depth stays the primary key.
        /// </summary>
        private static List<MemberPositionDescription> SortByProperty(IOrderedEnumerable<MemberPositionDescription> positions, SortingHierarchyDescription hierarchySortingDescription)
        {
            switch (hierarchySortingDescription.Direction)
            {
                case SortingDirection.Ascending:
                    {
                        switch (hierarchySortingDescription.Property)
                        {
                            case HierarchyProperty.Caption:
                                return positions.ThenBy(p => p.Caption).ToList();
                            case HierarchyProperty.Key0:
                                return positions.ThenBy(p => p.Key0).ToList();
                            default:
                                throw new InvalidOperationException();
                        }
                    }
                case SortingDirection.Descending:
                    {
                        switch (hierarchySortingDescription.Property)
                        {
                            case HierarchyProperty.Caption:
                                return positions.ThenByDescending(p => p.Caption).ToList();
                            case HierarchyProperty.Key0:
                                return positions.ThenByDescending(p => p.Key0).ToList();
                            default:
                                throw new InvalidOperationException();
                        }
                    }
                case SortingDirection.None:
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Depth-first walk: at each inner hierarchy, every ordered member recurses into
        /// mapOrder[hierarchyIndex][member.Key], the group of next-hierarchy members under it. Once
        /// the index reaches the member count, the full positions for each key are appended in
        /// group order.
        /// </summary>
        private static List<List<WrapperAnalysisMember>> GetLastPositions(List<MemberPositionDescription> uniqueNames,
            int hierarchyIndex,
            int maxHierarchyIndex,
            Dictionary<int, Dictionary<string, MemberPositionList>> mapOrder,
            Dictionary<string, List<List<WrapperAnalysisMember>>> allMembers)
        {
            if (hierarchyIndex == maxHierarchyIndex)
            {
                var result = new List<List<WrapperAnalysisMember>>();

                // A last-level group can hold the same Key once for each position that has it,
                // while allMembers already lists all those positions, so the set stops them from
                // being added twice.
                var items = new HashSet<string>();

                foreach (var item in uniqueNames)
                {
                    var key = item.Key;
                    if (!items.Contains(key))
                    {
                        items.Add(key);

                        result.AddRange(allMembers[key]);
                    }
                }

                return result;
            }

            {
                var result = new List<List<WrapperAnalysisMember>>();

                foreach (var item in uniqueNames)
                {
                    var nextLevel = hierarchyIndex + 1;
                    var x = GetLastPositions(
                        mapOrder[hierarchyIndex][item.Key],
                        nextLevel,
                        maxHierarchyIndex,
                        mapOrder,
                        allMembers);

                    result.AddRange(x);
                }

                return result;
            }
        }
    }
}
