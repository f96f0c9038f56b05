using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// Формирование шаблонных аналитических форм
    /// </summary>
    /// <remarks>
    /// CD_DATA_181084
    /// </remarks>
    public class StandardFormBuilder
    {
        /// <summary>
        /// Формирование шаблонной аналитической формы типа "Рейтинговый анализ"
        /// </summary>
        /// <param name="mdxLayoutWrapper">Объект-обертка раскладки</param>
        /// <param name="measureInfo">Выбранная мера</param>
        /// <param name="memberSet">Выбранные элементы измерения (все множество)</param>
        /// <param name="memberCount">Количество выбранных элементов</param>
        /// <param name="subsetType">Режим отбора элементов [Top, Bottom]</param>
        /// <param name="itemSortBy">Выбранная мера или свойство для сортировки элементов</param>
        /// <param name="sortType">Режим сортировки [По возрастанию, По убыванию]</param>
        /// <returns>Объект-обертка раскладки</returns>
        /// <remarks>
        /// CD_DATA_181084.17
        /// </remarks>
        public static MdxLayoutWrapper BuildRatingAnalysisLayout(
            MdxLayoutWrapper mdxLayoutWrapper,
            MeasureInfo measureInfo, InfoBase memberSet,
            int memberCount, SubsetTypes subsetType,
            object itemSortBy, SortTypes sortType)
        {
            Measure_AreaItemWrapper measureItem = new Measure_AreaItemWrapper(measureInfo);
            // The layout is rebuilt from scratch. Data, the named sets, the calculated members and
            // the axes are cleared, so the result never depends on an earlier form in the same
            // wrapper.
            mdxLayoutWrapper.Data.Clear();
            mdxLayoutWrapper.Data.Add(measureItem);

            string hirerachyName = string.Empty;
            // The hierarchy name is taken from the parent hierarchy of a level or from the
            // hierarchy itself, and it qualifies the "others" member. Other InfoBase types leave
            // it empty.
            if (memberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)memberSet;
                hirerachyName = levelFilter.ParentHirerachyId;
            }
            else if (memberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)memberSet;
                hirerachyName = levelFilter.UniqueName;
            }

            // Named sets refer to one another by name, so they are added in dependency order: the
            // filtered set first, then the top set, then the rest.
            mdxLayoutWrapper.CalculatedNamedSets.Clear();
            mdxLayoutWrapper.CalculatedMembers.Clear();

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            CalculatedNamedSetInfo setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Отфильтрованные элементы]";
            // Items with a zero measure are dropped first, and the rest are ordered by the measure
            // with BDesc, which breaks hierarchy, so Head and Tail then take the largest or
            // smallest values.
            setInfo.Expression =
                string.Format("ORDER(FILTER({0}.Members, {1} <> 0), {1}, BDesc)", memberSet.ToMdxString(), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ]";
            string mdxFormat = string.Empty;
            // Top takes the first memberCount items, the largest ones; Bottom takes the last ones,
            // the smallest non-zero ones. When memberCount is larger than the set, the whole set
            // is taken.
            if (subsetType == SubsetTypes.Top)
                mdxFormat = "Head([Отфильтрованные элементы], {0})";
            else
                mdxFormat = "Tail([Отфильтрованные элементы], {0})";
            setInfo.Expression =
                string.Format(mdxFormat, memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными 50 элементами и первыми операции Топ 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Остальные элементы]";
            // The rest is everything that passed the filter but did not enter [Топ]. It is empty
            // when [Топ] takes all items.
            setInfo.Expression =
                string.Format("Except([Отфильтрованные элементы],[Топ])", memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);


            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            CalcMemberInfo memberInfo = new CalcMemberInfo();
            // The "others" member is created inside the same hierarchy as the items, so it can
            // stand in one set with them on the row axis.
            memberInfo.Name = string.Format("{0}.[Остальные]", hirerachyName);
            memberInfo.Expression =
                string.Format("Aggregate([Остальные элементы])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);


            string sortMeasureName = string.Empty;
            if (itemSortBy is MeasureInfo)
                sortMeasureName = ((MeasureInfo)itemSortBy).UniqueName;
            else if (itemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)itemSortBy;
                // Sorting by a level property reads the property of the current member of that
                // level's hierarchy, so the sort key is a property value rather than a measure.
                sortMeasureName = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (itemSortBy is MemberPropertyInfo)
                sortMeasureName = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyName, ((MemberPropertyInfo)itemSortBy).Name);

            string expr = string.Empty;
            // This only reorders the items already selected into [Топ]. The choice of which items
            // enter was made by the measure order above.
            if (sortType == SortTypes.Descending)
                expr = string.Format("order([Топ], {0}, BDesc)", sortMeasureName);
            else
                expr = string.Format("order([Топ], {0}, BAsc)", sortMeasureName);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ и остальные]";
            setInfo.Expression =
                string.Format("Union({0}, {1})", expr, memberInfo.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            mdxLayoutWrapper.Rows.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область строк
            CalculatedNamedSet_AreaItemWrapper cnsItem = new CalculatedNamedSet_AreaItemWrapper(setInfo);
            mdxLayoutWrapper.Rows.Add(cnsItem);

            // With no column items, the measure in the data area is the only column.
            mdxLayoutWrapper.Columns.Clear();

            // Rows and columns without data are hidden, so an empty "others" member does not show
            // up.
            mdxLayoutWrapper.DesignerSetting.HideEmptyRows = true;
            mdxLayoutWrapper.DesignerSetting.HideEmptyColumns = true;

            // На пересечении области столбцов и области строк выводится значение выбранной меры с учетом контекста фильтра
            return mdxLayoutWrapper;
        }

        /// <summary>
        /// Формирование шаблонной аналитической формы типа "Структурный анализ"
        /// </summary>
        /// <param name="mdxLayoutWrapper">Объект-обертка раскладки</param>
        /// <param name="measureInfo">Выбранная мера</param>
        /// <param name="columnMemberSet">Выбранные элементы измерения (все множество) для столбцов</param>
        /// <param name="columnMemberCount">Количество выбранных элементов для столбцов</param>
        /// <param name="columnSubsetType">Режим отбора элементов [Top, Bottom] для столбцов</param>
        /// <param name="columnItemSortBy">Выбранная мера или свойство для сортировки элементов для столбцов</param>
        /// <param name="columnSortType">Режим сортировки [По возрастанию, По убыванию] для столбцов</param>
        /// <param name="rowMemberSet">Выбранные элементы измерения (все множество) для строк</param>
        /// <param name="rowMemberCount">Количество выбранных элементов для строк</param>
        /// <param name="rowSubsetType">Режим отбора элементов [Top, Bottom] для строк</param>
        /// <param name="rowItemSortBy">Выбранная мера или свойство для сортировки элементов для строк</param>
        /// <param name="rowSortType">Режим сортировки [По возрастанию, По убыванию] для строк</param>
        /// <returns>Объект-обертка раскладки</returns>
        /// <remarks>
        /// CD_DATA_181084.18
        /// </remarks>
        public static MdxLayoutWrapper BuildStructuralAnalysisLayout(
            MdxLayoutWrapper mdxLayoutWrapper,
            MeasureInfo measureInfo,
            InfoBase columnMemberSet, int columnMemberCount, SubsetTypes columnSubsetType, object columnItemSortBy, SortTypes columnSortType,
            InfoBase rowMemberSet, int rowMemberCount, SubsetTypes rowSubsetType, object rowItemSortBy, SortTypes rowSortType)
        {
            Measure_AreaItemWrapper measureItem = new Measure_AreaItemWrapper(measureInfo);
            mdxLayoutWrapper.Data.Clear();
            mdxLayoutWrapper.Data.Add(measureItem);

            // The row and column parts below build independent chains with distinct set and member
            // names, "строк" and "колонок", so both can live in one layout without clashes.
            mdxLayoutWrapper.CalculatedNamedSets.Clear();
            mdxLayoutWrapper.CalculatedMembers.Clear();

            // Строки
            string hirerachyName = string.Empty;
            if (rowMemberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)rowMemberSet;
                hirerachyName = levelFilter.ParentHirerachyId;
            }
            else if (rowMemberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)rowMemberSet;
                hirerachyName = levelFilter.UniqueName;
            }

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            CalculatedNamedSetInfo setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Отфильтрованные элементы строк]";
            setInfo.Expression =
                string.Format("ORDER(FILTER({0}.Members, {1} <> 0), {1}, BDesc)", rowMemberSet.ToMdxString(), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные Количество выбранных элементов элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ строк]";
            string mdxFormat = string.Empty;
            if (rowSubsetType == SubsetTypes.Top)
                mdxFormat = "Head([Отфильтрованные элементы строк], {0})";
            else
                mdxFormat = "Tail([Отфильтрованные элементы строк], {0})";
            setInfo.Expression =
                string.Format(mdxFormat, rowMemberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными  и первыми операции Топ  элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Остальные элементы строк]";
            setInfo.Expression =
                string.Format("Except([Отфильтрованные элементы строк],[Топ строк])", rowMemberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            CalcMemberInfo memberInfo = new CalcMemberInfo();
            // The name differs from the column "others" member, so both calculated members can
            // coexist even when the rows and columns use the same hierarchy.
            memberInfo.Name = string.Format("{0}.[Остальные строк]", hirerachyName);
            memberInfo.Expression =
                string.Format("Aggregate([Остальные элементы строк])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            string sortMeasureName = string.Empty;
            if (rowItemSortBy is MeasureInfo)
                sortMeasureName = ((MeasureInfo)rowItemSortBy).UniqueName;
            else if (rowItemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)rowItemSortBy;
                sortMeasureName = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (rowItemSortBy is MemberPropertyInfo)
                sortMeasureName = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyName, ((MemberPropertyInfo)rowItemSortBy).Name);

            string expr = string.Empty;
            if (rowSortType == SortTypes.Descending)
                expr = string.Format("order([Топ строк], {0}, BDesc)", sortMeasureName);
            else
                expr = string.Format("order([Топ строк], {0}, BAsc)", sortMeasureName);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные Количество выбранных элементов элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ и остальные строк]";
            setInfo.Expression =
                string.Format("Union({0}, {1})", expr, memberInfo.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            mdxLayoutWrapper.Rows.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область строк
            CalculatedNamedSet_AreaItemWrapper cnsItemRows = new CalculatedNamedSet_AreaItemWrapper(setInfo);
            mdxLayoutWrapper.Rows.Add(cnsItemRows);

            mdxLayoutWrapper.DesignerSetting.HideEmptyRows = true;

            // Столбцы
            string hirerachyNameColumns = string.Empty;
            if (columnMemberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)columnMemberSet;
                hirerachyNameColumns = levelFilter.ParentHirerachyId;
            }
            else if (columnMemberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)columnMemberSet;
                hirerachyNameColumns = levelFilter.UniqueName;
            }

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            CalculatedNamedSetInfo setInfoColumns = new CalculatedNamedSetInfo();
            setInfoColumns.Name = "[Отфильтрованные элементы колонок]";
            setInfoColumns.Expression =
                string.Format("ORDER(FILTER({0}.Members, {1} <> 0), {1}, BDesc)", columnMemberSet.ToMdxString(), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfoColumns);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные Количество выбранных элементов элементов
            setInfoColumns = new CalculatedNamedSetInfo();
            setInfoColumns.Name = "[Топ колонок]";
            string mdxFormatColumns = string.Empty;
            if (columnSubsetType == SubsetTypes.Top)
                mdxFormatColumns = "Head([Отфильтрованные элементы колонок], {0})";
            else
                mdxFormatColumns = "Tail([Отфильтрованные элементы колонок], {0})";
            setInfoColumns.Expression =
                string.Format(mdxFormatColumns, columnMemberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfoColumns);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными  и первыми операции Топ  элементов
            setInfoColumns = new CalculatedNamedSetInfo();
            setInfoColumns.Name = "[Остальные элементы колонок]";
            setInfoColumns.Expression =
                string.Format("Except([Отфильтрованные элементы колонок],[Топ колонок])", columnMemberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfoColumns);

            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            CalcMemberInfo memberInfoColumns = new CalcMemberInfo();
            // The column "others" member gets its own name, separate from the row one.
            memberInfoColumns.Name = string.Format("{0}.[Остальные колонок]", hirerachyNameColumns);
            memberInfoColumns.Expression =
                string.Format("Aggregate([Остальные элементы колонок])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfoColumns);

            string sortMeasureNameColumns = string.Empty;
            if (columnItemSortBy is MeasureInfo)
                sortMeasureNameColumns = ((MeasureInfo)columnItemSortBy).UniqueName;
            else if (columnItemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)columnItemSortBy;
                sortMeasureNameColumns = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (columnItemSortBy is MemberPropertyInfo)
                sortMeasureNameColumns = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyNameColumns, ((MemberPropertyInfo)columnItemSortBy).Name);

            string exprColumns = string.Empty;
            if (columnSortType == SortTypes.Descending)
                exprColumns = string.Format("order([Топ колонок], {0}, BDesc)", sortMeasureNameColumns);
            else
                exprColumns = string.Format("order([Топ колонок], {0}, BAsc)", sortMeasureNameColumns);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные Количество выбранных элементов элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfoColumns = new CalculatedNamedSetInfo();
            setInfoColumns.Name = "[Топ и остальные колонок]";
            setInfoColumns.Expression =
                string.Format("Union({0}, {1})", exprColumns, memberInfoColumns.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfoColumns);

            mdxLayoutWrapper.Columns.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область столбцов
            CalculatedNamedSet_AreaItemWrapper cnsItemColumns = new CalculatedNamedSet_AreaItemWrapper(setInfoColumns);
            mdxLayoutWrapper.Columns.Add(cnsItemColumns);

            mdxLayoutWrapper.DesignerSetting.HideEmptyColumns = true;

            // На пересечении области столбцов и области строк выводится значение выбранной меры с учетом контекста фильтра
            return mdxLayoutWrapper;
        }

        /// <summary>
        /// Item selection mode for the comparison form. The numeric values match the order of the
        /// options.
        /// </summary>
        public enum SelectedItems
        {
            All = 0,
            Constant = 1,
            New = 2,
            Lost = 3,
            Const = Constant
        }

        /// <summary>
        /// Dynamics mode for the comparison form: all items, growth only, or decline only.
        /// </summary>
        public enum Dynamics
        {
            All = 0,
            Positive = 1,
            Negative = 2
        }

        /// <summary>
        /// The comparison measure by which items are ranked before the top is taken.
        /// </summary>
        public enum SelectBy
        {
            Basis = 0,
            Slice = 1,
            Deviation = 2,
            DeviationPercent = 3
        }

        /// <summary>
        /// Формирование шаблонной аналитической формы типа "Сравнительный анализ"
        /// </summary>
        /// <param name="mdxLayoutWrapper">Объект-обертка раскладки</param>
        /// <param name="measureInfo">Выбранная мера</param>
        /// <param name="memberSet">Выбранные элементы измерения (все множество)</param>
        /// <param name="memberCount">Количество выбранных элементов</param>
        /// <param name="subsetType">Режим отбора элементов [Top, Bottom]</param>
        /// <param name="itemSortBy">Выбранная мера или свойство для сортировки элементов</param>
        /// <param name="sortType">Режим сортировки [По возрастанию, По убыванию]</param>
        /// <param name="comparativeBasis">КУБ-фильтры для базы сравнения</param>
        /// <param name="comparativeSlice">КУБ-фильтры для среза сравнения</param>
        /// <param name="selectedItems">Из числа выбранных показывать элементы (все, константы, новые, выбывшие)</param>
        /// <param name="dynamics">Из числа выбранных показывать элементы (все, с ростом, с падением)</param>
        /// <param name="selectBy">Сортировать элементы по 'База сравнения' или '% откл'</param>
        /// <returns>Объект-обертка раскладки</returns>
        /// <remarks>
        /// CD_DATA_181084.5
        /// </remarks>
        public static MdxLayoutWrapper BuildComparativeAnalysisLayout(
            MdxLayoutWrapper mdxLayoutWrapper,
            MeasureInfo measureInfo, InfoBase memberSet,
            int memberCount, SubsetTypes subsetType,
            object itemSortBy, SortTypes sortType,
            List<Filtered_AreaItemWrapper> comparativeBasis,
            List<Filtered_AreaItemWrapper> comparativeSlice,
            SelectedItems selectedItems,
            Dynamics dynamics,
            SelectBy selectBy)
        {
            // The data area holds only the calculated comparison measures added below, not the
            // chosen measure itself.
            mdxLayoutWrapper.Data.Clear();

            string hirerachyName = string.Empty;
            if (memberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)memberSet;
                hirerachyName = levelFilter.ParentHirerachyId;
            }
            else if (memberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)memberSet;
                hirerachyName = levelFilter.UniqueName;
            }

            mdxLayoutWrapper.CalculatedNamedSets.Clear();
            mdxLayoutWrapper.CalculatedMembers.Clear();

            // База сравнения
            string expressionBasis = string.Empty;
            if (comparativeBasis.Count > 0)
            {
                List<string> cubFilters = new List<string>();
                foreach (Filtered_AreaItemWrapper filtered in comparativeBasis)
                {
                    cubFilters.Add(filtered.CompositeFilter.MembersFilter.FilterSet);
                }
                // The filter sets are joined with commas inside parentheses, so each FilterSet
                // must already be a valid MDX set or tuple fragment.
                expressionBasis = string.Format("({0})", string.Join(",", cubFilters));
            }
            else
            {
                // An empty list of filters yields the empty set {}, so Count is read on the list
                // without a null check and the list must not be null.
                expressionBasis = "{}";
            }

            CalcMemberInfo memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[База сравнения]";
            // All basis cube filters are combined into one tuple-like expression, and the measure
            // is aggregated over it. With no filters the set is {} and the aggregate covers
            // nothing.
            memberInfo.Expression = string.Format("Aggregate(({0}), {1})", expressionBasis, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            CalculatedMember_AreaItemWrapper memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Срез сравнения
            string expressionSlice = string.Empty;
            if (comparativeSlice.Count > 0)
            {
                List<string> cubFilters = new List<string>();
                foreach (Filtered_AreaItemWrapper filtered in comparativeSlice)
                {
                    cubFilters.Add(filtered.CompositeFilter.MembersFilter.FilterSet);
                }
                expressionSlice = string.Format("({0})", string.Join(",", cubFilters));
            }
            else
            {
                expressionSlice = "{}";
            }

            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Срез сравнения]";
            memberInfo.Expression = string.Format("Aggregate(({0}), {1})", expressionSlice, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Абс. откл.
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Абс. откл.]";
            // This references the two calculated measures above by name, so it depends on them
            // being named exactly [Срез сравнения] and [База сравнения]. A positive value means
            // the slice is larger than the base.
            memberInfo.Expression = "[Measures].[Срез сравнения] - [Measures].[База сравнения]";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // % откл.
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[% откл.]";
            // This is the change in percent, rounded to whole percent before 100 is subtracted.
            // For a base of 200 and a slice of 250, the result is Round(125) - 100 = 25. A zero
            // base gives -100 rather than a division error, so new items show -100.
            memberInfo.Expression = "Iif([Measures].[База сравнения] = 0, -100, Round([Measures].[Срез сравнения]/[Measures].[База сравнения]*100,0)-100)";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            string expression = string.Empty;

            // The item selection compares base and slice. Constant means present in both, New
            // means only in the slice, Lost means only in the base, and All means present in at
            // least one.
            switch (selectedItems)
            {
                case SelectedItems.Constant:
                    expression = string.Format("FILTER({0}.Members, [Measures].[База сравнения] <> 0 AND [Measures].[Срез сравнения] <> 0)", memberSet.ToMdxString());
                    break;
                case SelectedItems.New:
                    expression = string.Format("FILTER({0}.Members, [Measures].[База сравнения] = 0 AND [Measures].[Срез сравнения] <> 0)", memberSet.ToMdxString());
                    break;
                case SelectedItems.Lost:
                    expression = string.Format("FILTER({0}.Members, [Measures].[База сравнения] <> 0 AND [Measures].[Срез сравнения] = 0)", memberSet.ToMdxString());
                    break;
                case SelectedItems.All:
                    expression = string.Format("FILTER({0}.Members, [Measures].[База сравнения] <> 0 OR [Measures].[Срез сравнения] <> 0)", memberSet.ToMdxString());
                    break;
            }
            CalculatedNamedSetInfo setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Отфильтрованные элементы]";
            setInfo.Expression = expression;
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            switch (dynamics)
            {
                case Dynamics.Positive:
                    break;
                case Dynamics.Negative:
                    break;
            }

            setInfo = new CalculatedNamedSetInfo();
            // [Динамика] repeats the filtered expression, so the dynamics choice does not change
            // the set.
            setInfo.Name = "[Динамика]";
            setInfo.Expression = expression;
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            string sortExpression = string.Empty;

            switch (selectBy)
            {
                case SelectBy.Basis:
                    sortExpression = "[База сравнения]";
                    break;
                case SelectBy.Slice:
                    sortExpression = "[Срез сравнения]";
                    break;
                case SelectBy.Deviation:
                    sortExpression = "[Абс. откл.]";
                    break;
                case SelectBy.DeviationPercent:
                    sortExpression = "[% откл.]";
                    break;
            }

            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Упорядоченные элементы]";
            // Items are ordered in descending order of the chosen comparison measure before Head
            // or Tail cuts the top.
            setInfo.Expression = string.Format("ORDER([Динамика], {0}, BDesc)", sortExpression);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ]";
            string mdxFormat = string.Empty;
            if (subsetType == SubsetTypes.Top)
                mdxFormat = "Head([Упорядоченные элементы], {0})";
            else
                mdxFormat = "Tail([Упорядоченные элементы], {0})";
            setInfo.Expression =
                string.Format(mdxFormat, memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными 50 элементами и первыми операции Топ 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Остальные элементы]";
            setInfo.Expression =
                string.Format("Except([Отфильтрованные элементы],[Топ])", memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);


            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = string.Format("{0}.[Остальные]", hirerachyName);
            memberInfo.Expression =
                string.Format("Aggregate([Остальные элементы])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);


            string sortMeasureName = string.Empty;
            if (itemSortBy is MeasureInfo)
                sortMeasureName = ((MeasureInfo)itemSortBy).UniqueName;
            else if (itemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)itemSortBy;
                sortMeasureName = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (itemSortBy is MemberPropertyInfo)
                sortMeasureName = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyName, ((MemberPropertyInfo)itemSortBy).Name);

            string expr = string.Empty;
            if (sortType == SortTypes.Descending)
                expr = string.Format("order([Топ], {0}, BDesc)", sortMeasureName);
            else
                expr = string.Format("order([Топ], {0}, BAsc)", sortMeasureName);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ и остальные]";
            setInfo.Expression =
                string.Format("Union({0}, {1})", expr, memberInfo.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            mdxLayoutWrapper.Rows.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область строк
            CalculatedNamedSet_AreaItemWrapper cnsItem = new CalculatedNamedSet_AreaItemWrapper(setInfo);
            mdxLayoutWrapper.Rows.Add(cnsItem);

            mdxLayoutWrapper.Columns.Clear();
            // The values item on columns lays the four comparison measures out as separate
            // columns.
            var valuesItem = new Values_AreaItemWrapper();
            mdxLayoutWrapper.Columns.Add(valuesItem);

            mdxLayoutWrapper.DesignerSetting.HideEmptyRows = true;
            mdxLayoutWrapper.DesignerSetting.HideEmptyColumns = true;

            // На пересечении области столбцов и области строк выводится значение выбранной меры с учетом контекста фильтра
            return mdxLayoutWrapper;
        }

        /// <summary>
        /// Формирование шаблонной аналитической формы типа "ABC-анализ"
        /// </summary>
        /// <param name="mdxLayoutWrapper">Объект-обертка раскладки</param>
        /// <param name="measureInfo">Выбранная мера</param>
        /// <param name="memberSet">Выбранные элементы измерения (все множество)</param>
        /// <param name="memberCount">Количество выбранных элементов</param>
        /// <param name="subsetType">Режим отбора элементов [Top, Bottom]</param>
        /// <param name="itemSortBy">Выбранная мера или свойство для сортировки элементов</param>
        /// <param name="sortType"> [По возрастанию, По убыванию]</param>
        /// <param name="a">Процент от общего итога, описывающих область 'A'</param>
        /// <param name="b">Процент от общего итога, описывающих область 'B'</param>
        /// <returns>Объект-обертка раскладки</returns>
        public static MdxLayoutWrapper BuildAbcAnalysisLayout(
            MdxLayoutWrapper mdxLayoutWrapper,
            MeasureInfo measureInfo, InfoBase memberSet,
            int memberCount, SubsetTypes subsetType,
            object itemSortBy, SortTypes sortType,
            int a, int b)
        {
            // The chosen measure stays in the data area next to the ABC helper measures.
            Measure_AreaItemWrapper measureItem = new Measure_AreaItemWrapper(measureInfo);
            mdxLayoutWrapper.Data.Clear();
            mdxLayoutWrapper.Data.Add(measureItem);

            string hirerachyName = string.Empty;
            if (memberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)memberSet;
                hirerachyName = levelFilter.ParentHirerachyId;
            }
            else if (memberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)memberSet;
                hirerachyName = levelFilter.UniqueName;
            }

            mdxLayoutWrapper.CalculatedNamedSets.Clear();
            mdxLayoutWrapper.CalculatedMembers.Clear();

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            CalculatedNamedSetInfo setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Отфильтрованные элементы]";
            setInfo.Expression =
                string.Format("ORDER(FILTER({0}.Members, {1} <> 0), {1}, BDesc)", memberSet.ToMdxString(), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            CalculatedNamedSetInfo csi = new CalculatedNamedSetInfo();
            csi.Name = "[A]";
            // TopPercent returns the smallest set of leading items whose measure sum reaches a
            // percent of the total. With a = 80, [A] holds the items that together make up the
            // first 80 percent.
            csi.Expression = string.Format("TopPercent([Отфильтрованные элементы],{0}, {1})", a, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(csi);

            csi = new CalculatedNamedSetInfo();
            csi.Name = "[B]";
            // [B] is built from the cumulative threshold a + b, so it also contains every item of
            // [A]. For example, a = 80 and b = 15 gives 95 percent.
            csi.Expression = string.Format("TopPercent([Отфильтрованные элементы],{0}, {1})", (a + b), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(csi);

            csi = new CalculatedNamedSetInfo();
            csi.Name = "[C]";
            csi.Expression = "[Отфильтрованные элементы] - [A] - [B]";
            mdxLayoutWrapper.CalculatedNamedSets.Add(csi);

            // Общий объем
            CalcMemberInfo memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Общий объем]";
            memberInfo.Expression =
                string.Format("Aggregate ({0}.Levels(0).members, {1})", hirerachyName, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            var memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Мера для текущего элемента
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, текущий]";
            memberInfo.Expression =
                string.Format("({0}.CurrentMember, {1})", hirerachyName, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Номер
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Номер]";
            // Rank is 1-based, so subtracting 1 gives the 0-based position that Subset and Item in
            // the running total expect. A member outside [Отфильтрованные элементы] gets rank 0
            // and therefore -1 here.
            memberInfo.Expression =
                string.Format("Rank({0}.CurrentMember, [Отфильтрованные элементы])-1", hirerachyName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            // Мера с накоплением
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, нарас.]";
            // The running total is recursive: each item adds its own value to the running total of
            // the item one position earlier in [Отфильтрованные элементы]. [Номер] supplies that
            // position, so the first item (Номер = 0) ends the recursion with 0. For values 50,
            // 30, 20 the totals are 50, 80 and 100.
            memberInfo.Expression =
                "[Measures].[Мера, текущий] + Iif([Measures].[Номер] = 0 , 0 , (Subset([Отфильтрованные элементы],[Measures].[Номер]-1,1).Item(0),[Measures].[Мера, нарас.]) )";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Доля
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, доля]";
            // This is the share of the current item in percent of [Общий объем]. For 30 out of a
            // total of 200, the share is 15.
            memberInfo.Expression =
                "[Measures].[Мера, текущий]/[Measures].[Общий объем]*100";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Доля с накоплением
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, доля нарас.]";
            // This is the running share: the running total divided by the total volume. For totals
            // 50, 80 and 100 out of 200, the shares are 25, 40 and 50.
            memberInfo.Expression =
                "[Measures].[Мера, нарас.]/[Measures].[Общий объем]*100";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Группа]";
            // The checks run in order, so an item in [A] is labelled 'A' before the later checks
            // run. An item matching no set gets an empty string.
            memberInfo.Expression =
                string.Format("iif(Intersect({0}.CurrentMember,[A]).Count > 0, 'A', iif(Intersect({0}.CurrentMember,[B]).Count > 0, 'B', iif(Intersect({0}.CurrentMember,[C]).Count > 0, 'C', '')))", hirerachyName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ]";
            string mdxFormat = string.Empty;
            if (subsetType == SubsetTypes.Top)
                mdxFormat = "Head([Отфильтрованные элементы], {0})";
            else
                mdxFormat = "Tail([Отфильтрованные элементы], {0})";
            setInfo.Expression =
                string.Format(mdxFormat, memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными 50 элементами и первыми операции Топ 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Остальные элементы]";
            setInfo.Expression =
                string.Format("Except([Отфильтрованные элементы],[Топ])", memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);


            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = string.Format("{0}.[Остальные]", hirerachyName);
            memberInfo.Expression =
                string.Format("Aggregate([Остальные элементы])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);


            string sortMeasureName = string.Empty;
            if (itemSortBy is MeasureInfo)
                sortMeasureName = ((MeasureInfo)itemSortBy).UniqueName;
            else if (itemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)itemSortBy;
                sortMeasureName = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (itemSortBy is MemberPropertyInfo)
                sortMeasureName = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyName, ((MemberPropertyInfo)itemSortBy).Name);

            string expr = string.Empty;
            if (sortType == SortTypes.Descending)
                expr = string.Format("order([Топ], {0}, BDesc)", sortMeasureName);
            else
                expr = string.Format("order([Топ], {0}, BAsc)", sortMeasureName);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ и остальные]";
            setInfo.Expression =
                string.Format("Union({0}, {1})", expr, memberInfo.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            mdxLayoutWrapper.Rows.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область строк
            CalculatedNamedSet_AreaItemWrapper cnsItem = new CalculatedNamedSet_AreaItemWrapper(setInfo);
            mdxLayoutWrapper.Rows.Add(cnsItem);

            mdxLayoutWrapper.Columns.Clear();
            // The values item places every data measure as its own column.
            var valuesItem = new Values_AreaItemWrapper();
            mdxLayoutWrapper.Columns.Add(valuesItem);

            mdxLayoutWrapper.DesignerSetting.HideEmptyRows = true;
            mdxLayoutWrapper.DesignerSetting.HideEmptyColumns = true;

            // На пересечении области столбцов и области строк выводится значение выбранной меры с учетом контекста фильтра
            return mdxLayoutWrapper;
        }

        /// <summary>
        /// Builds the XYZ form. Each item gets the coefficient of variation of the measure over the
        /// members of variationLevel and is grouped by the thresholds x and y. Rows show the top
        /// items plus one "others" row.
        /// </summary>
        public static MdxLayoutWrapper BuildXyzAnalysisLayout(
            MdxLayoutWrapper mdxLayoutWrapper,
            MeasureInfo measureInfo, InfoBase memberSet,
            int memberCount, SubsetTypes subsetType,
            object itemSortBy, SortTypes sortType,
            LevelInfo variationLevel, int x, int y)
        {
            mdxLayoutWrapper.Data.Clear();

            string hirerachyName = string.Empty;
            if (memberSet is LevelInfo)
            {
                LevelInfo levelFilter = (LevelInfo)memberSet;
                hirerachyName = levelFilter.ParentHirerachyId;
            }
            else if (memberSet is HierarchyInfo)
            {
                HierarchyInfo levelFilter = (HierarchyInfo)memberSet;
                hirerachyName = levelFilter.UniqueName;
            }

            mdxLayoutWrapper.CalculatedNamedSets.Clear();
            mdxLayoutWrapper.CalculatedMembers.Clear();

            CalculatedNamedSetInfo csi = new CalculatedNamedSetInfo();
            csi.Name = "[Множество для расчета коэффициента вариации]";
            // All members of the chosen level form the series over which the spread of the measure
            // is measured for each row item.
            csi.Expression = string.Format("{0}.Members", variationLevel.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(csi);

            // Многомерное множество, отфильтрованное по заполнению данных и отсортированное в порядке убывания значений выбранного свойства выбранной меры.
            CalculatedNamedSetInfo setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Отфильтрованные элементы]";
            setInfo.Expression =
                string.Format("ORDER(FILTER({0}.Members, {1} <> 0), {1}, BDesc)", memberSet.ToMdxString(), measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Мера для текущего элемента
            CalcMemberInfo memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, текущий]";
            memberInfo.Expression =
                string.Format("({0}.CurrentMember, {1})", hirerachyName, measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            // Only the current value, the deviation, the mean, the coefficient and the group are
            // shown. [CEMea] is a helper and is not added to Data.
            CalculatedMember_AreaItemWrapper memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Значение меры (ненулевое)
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[CEMea]";
            memberInfo.Expression =
                string.Format("CoalesceEmpty({0},0)", measureInfo.UniqueName);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            // Средеквадратичное отклонение
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, среднекв.]";
            memberInfo.Expression =
                "StdevP([Множество для расчета коэффициента вариации],[Measures].[CEMea])";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Среднее арифметическое
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Мера, среднеар.]";
            memberInfo.Expression =
                "Sum([Множество для расчета коэффициента вариации],[Measures].[CEMea])/Count([Множество для расчета коэффициента вариации])";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Коэффициент вариации
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Коэф.вариации]";
            memberInfo.Expression =
                "iif([Measures].[Мера, среднеар.] = 0 , NULL, [Мера, среднекв.]/[Measures].[Мера, среднеар.]*100)";
            // The format string groups the digits in threes and keeps two decimals.
            memberInfo.FormatString = "### ### ### ##0.00";
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            memberInfo = new CalcMemberInfo();
            memberInfo.Name = "[Группа]";
            memberInfo.Expression =
                string.Format("iif([Measures].[Коэф.вариации] <= {0} AND [Measures].[Коэф.вариации] >= 0, 'X', iif([Measures].[Коэф.вариации] > {0} AND [Measures].[Коэф.вариации] <= {1}, 'Y', iif([Measures].[Коэф.вариации] > {1}, 'Z', '')))", x, y);
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);

            memberInfoItem = new CalculatedMember_AreaItemWrapper(memberInfo);
            mdxLayoutWrapper.Data.Add(memberInfoItem);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ]";
            string mdxFormat = string.Empty;
            if (subsetType == SubsetTypes.Top)
                mdxFormat = "Head([Отфильтрованные элементы], {0})";
            else
                mdxFormat = "Tail([Отфильтрованные элементы], {0})";
            setInfo.Expression =
                string.Format(mdxFormat, memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            // Многомерное множество, являющееся разностью между полученными операцией отфильтрованными 50 элементами и первыми операции Топ 50 элементов
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Остальные элементы]";
            setInfo.Expression =
                string.Format("Except([Отфильтрованные элементы],[Топ])", memberCount);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);


            // Временный элемент измерения, агрегирующий все оставшиеся элементы измерения
            memberInfo = new CalcMemberInfo();
            memberInfo.Name = string.Format("{0}.[Остальные]", hirerachyName);
            memberInfo.Expression =
                string.Format("Aggregate([Остальные элементы])");
            mdxLayoutWrapper.CalculatedMembers.Add(memberInfo);


            string sortMeasureName = string.Empty;
            if (itemSortBy is MeasureInfo)
                sortMeasureName = ((MeasureInfo)itemSortBy).UniqueName;
            else if (itemSortBy is LevelPropertyInfo)
            {
                LevelPropertyInfo levelPropertyInfo = (LevelPropertyInfo)itemSortBy;
                sortMeasureName = string.Format("{0}.Hierarchy.CurrentMember.Properties('{1}')", levelPropertyInfo.ParentLevelId, levelPropertyInfo.Name);
            }
            else if (itemSortBy is MemberPropertyInfo)
                sortMeasureName = string.Format("{0}.CurrentMember.Properties('{1}')", hirerachyName, ((MemberPropertyInfo)itemSortBy).Name);

            string expr = string.Empty;
            if (sortType == SortTypes.Descending)
                expr = string.Format("order([Топ], {0}, BDesc)", sortMeasureName);
            else
                expr = string.Format("order([Топ], {0}, BAsc)", sortMeasureName);

            // Многомерное множество, включающее необходимое количество первых или последних элементов из данных, полученных операцией отфильтрованные 50 элементов, и временный агрегирующий элемент, созданный на шаге 5
            setInfo = new CalculatedNamedSetInfo();
            setInfo.Name = "[Топ и остальные]";
            setInfo.Expression =
                string.Format("Union({0}, {1})", expr, memberInfo.Name);
            mdxLayoutWrapper.CalculatedNamedSets.Add(setInfo);

            mdxLayoutWrapper.Rows.Clear();
            // Многомерное множество, созданное на шаге 6, помещается в область строк
            CalculatedNamedSet_AreaItemWrapper cnsItem = new CalculatedNamedSet_AreaItemWrapper(setInfo);
            mdxLayoutWrapper.Rows.Add(cnsItem);

            mdxLayoutWrapper.Columns.Clear();
            var valuesItem = new Values_AreaItemWrapper();
            mdxLayoutWrapper.Columns.Add(valuesItem);

            mdxLayoutWrapper.DesignerSetting.HideEmptyRows = true;
            mdxLayoutWrapper.DesignerSetting.HideEmptyColumns = true;

            // На пересечении области столбцов и области строк выводится значение выбранной меры с учетом контекста фильтра
            return mdxLayoutWrapper;
        }
    }
}
