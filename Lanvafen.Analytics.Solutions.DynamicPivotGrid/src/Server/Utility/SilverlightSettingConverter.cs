/*
 * Turns a pivot-grid layout setting into a list of Page objects, one per MDX layout item, in the
 * same order. Each page gets a layout built from its four areas, plus copies of the item's
 * calculated members, calculated named sets and designer settings. ConvertItem picks a metadata
 * type for each area item by testing the wrapper's runtime type. The hierarchy and level filters
 * it finds go through ConvertCompositeFilter and then GetDataFilter. The class keeps no state, and
 * an item type, KPI kind or filter family it does not handle raises NotImplementedException, which
 * ends the whole conversion.
 */
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Other;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility
{
    /// <summary>
    /// Представляет объет, который конвертирует
    /// контрольные настройки МДХ-запросов, в настройки SilverLinght-приложения.
    /// </summary>
    public static class SilverlightSettingConverter
    {
        /// <summary>
        /// Производит конвертацию.
        /// </summary>
        /// <param name="setting">Контрольные настройки запросов.</param>
        public static List<Page> Convert(DynamicPivotGridLayoutWrapper setting)
        {
            // Pages keep the order of MdxLayoutItems, and an empty collection gives an empty list.
            var pages = new List<Page>();

            foreach (var mdxLayoutWrapper in setting.MdxLayoutItems)
            {
                var layout = GetLayout(mdxLayoutWrapper);

                // Id, CubeName and LayoutName are copied as they are, and LayoutName becomes the
                // page Caption.
                var page = new Page
                {
                    Id = mdxLayoutWrapper.Id,
                    CubeName = mdxLayoutWrapper.CubeName,
                    Caption = mdxLayoutWrapper.LayoutName,
                    Layout = layout,
                    CalculatedMembers = GetCustomCalculationMembers(mdxLayoutWrapper.CalculatedMembers),
                    CalculatedNamedSets = GetCalculatedNamedSets(mdxLayoutWrapper.CalculatedNamedSets),
                    QueryDesignerSetting = ConvertDesignerSetting(mdxLayoutWrapper.DesignerSetting)
                };

                pages.Add(page);
            }

            return pages;

        }

        /// <summary>
        /// Производит конвертацию настроек дизайнера.
        /// </summary>
        private static QueryDesignerSetting ConvertDesignerSetting(MDXDesignerSettingWrapper settingWrapper)
        {
            // Copies the seven designer values one to one, with no defaults and no checks.
            var result = new QueryDesignerSetting
            {
                HideEmptyColumns = settingWrapper.HideEmptyColumns,
                HideEmptyRows = settingWrapper.HideEmptyRows,
                UseVisualTotals = settingWrapper.UseVisualTotals,
                SubsetCount = settingWrapper.SubsetCount,
                GenerateCustomCalculated = settingWrapper.GenerateCustomCalculated,
                IncludeAllMembers = settingWrapper.IncludeAllMembers,
                IncludeCustomCalculationsInDrillDown = settingWrapper.IncludeCustomCalculationsInDrillDown
            };

            return result;
        }

        private static List<CalculatedNamedSetDescription> GetCalculatedNamedSets(IEnumerable<CalculatedNamedSetInfo> calcSets)
        {
            // Keeps the source order, and each set carries only its Expression and Name.
            return calcSets.Select(calcSet => new CalculatedNamedSetDescription
            {
                Expression = calcSet.Expression,
                Name = calcSet.Name
            }).ToList();
        }


        private static List<CalculatedMemberDescription> GetCustomCalculationMembers(IEnumerable<CalcMemberInfo> calcMembers)
        {
            // NonEmptyBehaviors is copied into a new list, so the result does not share the source
            // collection. Colours are rebuilt one channel at a time in A, R, G, B order, so a back
            // colour with A=255, R=0, G=128, B=0 becomes CustomColor(255, 0, 128, 0).
            return calcMembers.Select(calcMemberInfo => new CalculatedMemberDescription
            {
                Expression = calcMemberInfo.Expression,
                NonEmptyBehaviors = new List<string>(calcMemberInfo.NonEmptyBehavior),
                FormatString = calcMemberInfo.FormatString,
                BackColor = new CustomColor(calcMemberInfo.BackColor.A, calcMemberInfo.BackColor.R, calcMemberInfo.BackColor.G, calcMemberInfo.BackColor.B),
                ForeColor = new CustomColor(calcMemberInfo.ForeColor.A, calcMemberInfo.ForeColor.R, calcMemberInfo.ForeColor.G, calcMemberInfo.ForeColor.B),
                Name = calcMemberInfo.Name

            }).ToList();
        }

        private static Layout GetLayout(MdxLayoutWrapper layout)
        {
            // Filters, Columns, Rows and Data all go through the same GetItems, so every area
            // accepts the same set of item kinds.
            var customLayout = new Layout
            {
                Filters = GetItems(layout.Filters),
                Columns = GetItems(layout.Columns),
                Rows = GetItems(layout.Rows),
                Data = GetItems(layout.Data)
            };

            return customLayout;
        }

        private static List<BaseItemMetadata> GetItems(IEnumerable<AreaItemWrapper> items)
        {
            // ToList runs ConvertItem on every item right away, so one item it cannot handle
            // throws before any list is returned.
            return items.Select(ConvertItem).ToList();
        }



        private static BaseItemMetadata ConvertItem(AreaItemWrapper item)
        {
            // The type tests run in a fixed order and the first match wins. A wrapper that passes
            // more than one test is converted by the earliest branch.
            var hierarchyItem = item as Hierarchy_AreaItemWrapper;

            if (hierarchyItem != null)
            {
                var hierarchy = new Hierarchy
                {
                    UniqueName = hierarchyItem.UniqueName,
                    Caption = hierarchyItem.Caption,
                    Filter = ConvertCompositeFilter(hierarchyItem.CompositeFilter)
                };



                return hierarchy;
            }

            var itemValues = item as Values_AreaItemWrapper;

            if (itemValues != null)
            {
                // The values placeholder takes no data from the wrapper.
                return new ValuesItemQueryDesigner();
            }

            var measure = item as Measure_AreaItemWrapper;

            if (measure != null)
            {
                // Measures keep only Caption and UniqueName and carry no filter, unlike
                // hierarchies and levels.
                var m = new Measure
                {
                    Caption = measure.Caption,
                    UniqueName = measure.UniqueName,
                };
                return m;
            }

            var set = item as NamedSet_AreaItemWrapper;
            if (set != null)
            {
                // The named set keeps its Expression here, while a calculated named set further
                // down does not.
                var customSet = new SetInfo
                {
                    Caption = set.Caption,
                    Expression = set.Expression,
                    Name = set.Name
                };

                return customSet;
            }

            var level = item as Level_AreaItemWrapper;
            if (level != null)
            {
                // The level stores its hierarchy's unique name in ParentHirerachyId and converts
                // its own composite filter in the same way as a hierarchy.
                var customLevel = new Level
                {
                    UniqueName = level.UniqueName,
                    ParentHirerachyId = level.HierarchyUniqueName,
                    Caption = level.Caption,
                    Filter = ConvertCompositeFilter(level.CompositeFilter)
                };

                return customLevel;
            }


            var kpiWrapper = item as Kpi_AreaItemWrapper;

            if (kpiWrapper != null)
            {
                // UniqueName and KpiType are both chosen from kpiWrapper.Type by two parallel
                // switches. For example, Type KpiStatus gives UniqueName = Custom_KpiStatus and
                // KpiType.KpiStatus.
                var resultItem = new KpiItem
                {
                    Caption = kpiWrapper.Caption,
                    UniqueName = GetUniqueNameKpiItem(kpiWrapper),
                    KpiType = GetKpiTypeKpiItem(kpiWrapper)
                };

                return resultItem;
            }

            var cmItem = item as CalculatedMember_AreaItemWrapper;

            if (cmItem != null)
            {
                // UniqueName is set from Name as well, so both fields of the result hold the same
                // value.
                var calcMember = new CalculatedMember
                {
                    Caption = cmItem.Caption,
                    Name = cmItem.Name,
                    UniqueName = cmItem.Name
                };

                return calcMember;
            }


            var calcSet = item as CalculatedNamedSet_AreaItemWrapper;

            if (calcSet != null)
            {
                // Only Caption and Name are set. The set's expression reaches the page through
                // Page.CalculatedNamedSets.
                var calcSetMetadata = new CalculatedNamedSet
                {
                    Caption = calcSet.Caption,
                    Name = calcSet.Name
                };
                return calcSetMetadata;
            }

            // Reached for any other wrapper type and also for a null item, since each as-cast of
            // null yields null.
            throw new NotImplementedException();

        }

        private static string GetUniqueNameKpiItem(Kpi_AreaItemWrapper kpiWrapper)
        {
            // Returns one of the four Custom_Kpi strings, picked by the KPI kind.
            switch (kpiWrapper.Type)
            {
                case KpiControlType.KpiGoal:
                    return kpiWrapper.Custom_KpiGoal;
                case KpiControlType.KpiStatus:
                    return kpiWrapper.Custom_KpiStatus;
                case KpiControlType.KpiTrend:
                    return kpiWrapper.Custom_KpiTrend;
                case KpiControlType.KpiValue:
                    return kpiWrapper.Custom_KpiValue;
                default:
                    throw new NotImplementedException();
            }

        }

        private static KpiType GetKpiTypeKpiItem(Kpi_AreaItemWrapper kpiWrapper)
        {
            // Must list the same cases as GetUniqueNameKpiItem, or a KPI could get a unique name
            // but no type, or the reverse.
            switch (kpiWrapper.Type)
            {
                case KpiControlType.KpiGoal:
                    return KpiType.KpiGoal;
                case KpiControlType.KpiStatus:
                    return KpiType.KpiStatus;
                case KpiControlType.KpiTrend:
                    return KpiType.KpiTrend;
                case KpiControlType.KpiValue:
                    return KpiType.KpiValue;
                default:
                    throw new NotImplementedException();
            }

        }

        /// <summary>
        /// Производит конвертацию комплексного фильтра.
        /// </summary>
        /// <param name="compositeFilter">Комплексный фильтр.</param>
        private static CompositeFilter ConvertCompositeFilter(Composite_FilterWrapper compositeFilter)
        {
            // The members filter is rebuilt from its FilterSet and IsUsed flag. The custom data
            // filter goes through GetDataFilter, which throws on an unknown filter family.
            var result =
                new CompositeFilter
                {
                    MembersFilter = new MembersFilter(compositeFilter.MembersFilter.FilterSet, compositeFilter.MembersFilter.IsUsed),
                    CustomFilter = GetDataFilter(compositeFilter.Filter)
                };
            return result;
        }

        /// <summary>
        /// Производит конвертацию объекта пользовательских фильтров.
        /// </summary>
        /// <param name="filterWrapper">Обертка фильтров.</param>
        public static DataFilter GetDataFilter(Filter_FilterWrapper filterWrapper)
        {
            // All three filter kinds are converted whether or not they are in use.
            // CurrentDataFilter alone marks which one is active.
            DataFilter result = new DataFilter
            {
                TopFilter = new TopDataFilter(filterWrapper.TopFilter),
                ValueFilter = new ValueDataFilter(filterWrapper.ValueFilter),
                LabelFilter = new LabelDataFilter(filterWrapper.LabelFilter),
                IsUsed = filterWrapper.IsUsed,
            };

            // The switch runs after the object is built, so an unknown family throws and the built
            // result is never returned.
            switch (filterWrapper.CurrentFilter)
            {
                case FilterFamilyTypes.Top: result.CurrentDataFilter = DataFilterType.Top; break;
                case FilterFamilyTypes.Value: result.CurrentDataFilter = DataFilterType.Value; break;
                case FilterFamilyTypes.Label: result.CurrentDataFilter = DataFilterType.Label; break;
                default: throw new NotImplementedException();
            }

            return result;

        }



    }
}
