/*
 * Turns a stored dynamic pivot-grid layout into a list of Page objects, one for each MDX layout
 * item. Convert builds each page from the item's identity fields, its four layout areas, its
 * calculated members and named sets, and its designer settings. Area items go through ConvertItem,
 * which picks a metadata type by testing the wrapper's runtime type. Hierarchy and level items
 * also carry a composite filter, which is rebuilt through ConvertCompositeFilter and
 * GetDataFilter. All methods are static and keep no state between calls. An unrecognised item
 * kind, KPI type or filter family throws NotSupportedException, which ends the whole conversion.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using CalculatedMemberDescription =
    Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation.CalculatedMemberDescription;
using DataFilter = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.DataFilter;
using DataFilterType = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.DataFilterType;
using Filter_FilterWrapper = Lanvafen.Olap.Core.Wrappers.Filter_FilterWrapper;
using FilterWrapperBase = Lanvafen.Olap.Core.Wrappers.FilterWrapperBase;
using Level = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Level;
using Measure = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Measure;

using KpiType = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.KpiType;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Settings;
namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    public static class SilverlightSettingConverter
    {
        /// <summary>
        /// Returns one Page per entry of setting.MdxLayoutItems, in the same order, and an empty
        /// list when there are none. An exception from any helper propagates, so the caller gets
        /// either every page or none.
        /// </summary>
        public static List<Page> Convert(DynamicPivotGridLayoutWrapper setting)
        {
            var result = new List<Page>();

            foreach (MdxLayoutWrapper resultPage in setting.MdxLayoutItems)
            {
                // The layout is converted before the page is built, so a failing area item throws
                // before this page is added to the result.
                var layout = GetLayout(resultPage);

                var page = new Page()
                               {
                                   Id = resultPage.Id,
                                   CubeName = resultPage.CubeName,
                                   Caption = resultPage.LayoutName,
                                   Layout = layout,
                                   CalculatedMembers = GetCustomCalculationMembers(resultPage.CalculatedMembers),
                                   CalculatedNamedSets = GetCalculatedNamedSets(resultPage.CalculatedNamedSets),
                                   QueryDesignerSetting = ConvertDesignerSetting(resultPage.DesignerSetting)
                               };

                result.Add(page);
            }
            return result;

        }

        /// <summary>
        /// Copies the seven designer options one to one with no defaults or validation. A null
        /// settingWrapper throws on the first property read.
        /// </summary>
        private static QueryDesignerSetting ConvertDesignerSetting(MDXDesignerSettingWrapper settingWrapper)
        {
            var setting = new QueryDesignerSetting()
            {
                HideEmptyColumns = settingWrapper.HideEmptyColumns,
                HideEmptyRows = settingWrapper.HideEmptyRows,
                UseVisualTotals = settingWrapper.UseVisualTotals,
                SubsetCount = settingWrapper.SubsetCount,
                GenerateCustomCalculated = settingWrapper.GenerateCustomCalculated,
                IncludeAllMembers = settingWrapper.IncludeAllMembers,
                IncludeCustomCalculationsInDrillDown = settingWrapper.IncludeCustomCalculationsInDrillDown
            };

            return setting;
        }

        /// <summary>
        /// Keeps the input order and yields one description per set. ToList builds the list at
        /// once, so the projection does not run again each time the result is enumerated.
        /// </summary>
        private static List<CalculatedNamedSetDescription> GetCalculatedNamedSets(IEnumerable<CalculatedNamedSetInfo> calcSets)
        {
            return calcSets.Select(calcSet => new CalculatedNamedSetDescription()
                                                  {
                                                      Expression = calcSet.Expression,
                                                      Name = calcSet.Name
                                                  }).ToList();

        }
        /// <summary>
        /// Builds one description per calculated member, in input order. Expression, format string
        /// and name are copied as they are.
        /// </summary>
        private static List<CalculatedMemberDescription> GetCustomCalculationMembers(IEnumerable<CalcMemberInfo> calcMembers)
        {
            return calcMembers.Select(calcMemberInfo => new CalculatedMemberDescription()
             {
                 Expression = calcMemberInfo.Expression,
                 NonEmptyBehaviors = new List<string>(calcMemberInfo.NonEmptyBehavior),
                 FormatString = calcMemberInfo.FormatString,
                 BackColor = new CustomColor(calcMemberInfo.BackColor.A, calcMemberInfo.BackColor.R, calcMemberInfo.BackColor.G, calcMemberInfo.BackColor.B),
                 ForeColor = new CustomColor(calcMemberInfo.ForeColor.A, calcMemberInfo.ForeColor.R, calcMemberInfo.ForeColor.G, calcMemberInfo.ForeColor.B),
                 Name = calcMemberInfo.Name

             }).ToList();



        }

        /// <summary>
        /// Each of the four areas is converted the same way and independently. An item in any area
        /// that cannot be converted fails the whole layout.
        /// </summary>
        private static Layout GetLayout(MdxLayoutWrapper layout)
            {
                Layout newLayout = new Layout()
                        {
                            
                            Filters = GetItems(layout.Filters),
                            Columns = GetItems(layout.Columns),
                            Rows = GetItems(layout.Rows),
                            Data = GetItems(layout.Data)
                        };
                return newLayout;

            }
        

        private static List<BaseItemMetadata> GetItems(IEnumerable<AreaItemWrapper> items)
        {
            // Passes ConvertItem as a method group, giving one metadata object per wrapper in the
            // original order. Item positions therefore stay unchanged.
            return items.Select(ConvertItem).ToList();
        }

        /// <summary>
        /// Type tests run in the order written, and the first match returns. This order only
        /// matters if one wrapper type derives from another. A null item fails every test and
        /// reaches the throw at the end.
        /// </summary>
        private static BaseItemMetadata ConvertItem(AreaItemWrapper item)
        {
            var hierarchyWrapper = item as Hierarchy_AreaItemWrapper;
            if (hierarchyWrapper != null)
            {
                return new Hierarchy()
                {
                    UniqueName = hierarchyWrapper.UniqueName,
                    Caption = hierarchyWrapper.Caption,
                    Filter = ConvertCompositeFilter(hierarchyWrapper.CompositeFilter)
                };
            }
            var valuesAreaItemWrapper = item as Values_AreaItemWrapper;
            if (valuesAreaItemWrapper != null)
            {
                // The values placeholder is created empty and takes nothing from the wrapper.
                return new ValuesItemQueryDesigner();
            }
            var measureWrapper = item as Measure_AreaItemWrapper;
            if (measureWrapper != null)
            {
                return new Measure()
                {
                    Caption = measureWrapper.Caption,
                    UniqueName = measureWrapper.UniqueName
                };
            }
            var namedSetWrapper = item as NamedSet_AreaItemWrapper;
            if (namedSetWrapper != null)
            {
                return new SetInfo()
                {
                    Caption = namedSetWrapper.Caption,
                    Expression = namedSetWrapper.Expression,
                    Name = namedSetWrapper.Name
                };
            }
            var levelWrapper = item as Level_AreaItemWrapper;
            if (levelWrapper != null)
            {
                // The level's parent hierarchy is taken from the wrapper's HierarchyUniqueName,
                // tying it to a hierarchy by unique name.
                return new Level()
                {
                    UniqueName = levelWrapper.UniqueName,
                    ParentHirerachyId = levelWrapper.HierarchyUniqueName,
                    Caption = levelWrapper.Caption,
                    Filter = ConvertCompositeFilter(levelWrapper.CompositeFilter)
                };
            }
            var kpiItemWrapper = item as Kpi_AreaItemWrapper;
            if (kpiItemWrapper != null)
            {
                // Both the unique name and the KPI type come from kpiWrapper.Type through two
                // parallel switches. A new control type must be added to both, or the first switch
                // to miss it throws.
                KpiItem kpiItem = new KpiItem()
                                      {
                                          Caption = kpiItemWrapper.Caption,
                                          UniqueName = GetUniqueNameKpiItem(kpiItemWrapper),
                                          KpiType = GetKpiTypeKpiItem(kpiItemWrapper)
                                      };
                return kpiItem;
            }
            var calculatedWrapper = item as CalculatedMember_AreaItemWrapper;
            if (calculatedWrapper != null)
            {
                // A calculated member gets its Name as its UniqueName too, because the wrapper
                // supplies no separate unique name.
                var calculatedMember =
                    new CalculatedMember()
                        {
                            Caption = calculatedWrapper.Caption,
                            Name = calculatedWrapper.Name,
                            UniqueName = calculatedWrapper.Name
                        };
                return calculatedMember;
            }

            var calculatedNamedWrapper = item as CalculatedNamedSet_AreaItemWrapper;
            if (calculatedNamedWrapper != null)
            {
                // Only caption and name are copied here. UniqueName is left unset, unlike the
                // calculated-member branch.
                var calculatedNamedSet =
                    new CalculatedNamedSet()
                        {
                            Caption = calculatedNamedWrapper.Caption,
                            Name = calculatedNamedWrapper.Name,
                        };
                return calculatedNamedSet;
            }
            // Any wrapper type not matched above, including null, ends up here.
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Picks the custom string stored for the control type. For example, a KpiTrend wrapper
        /// yields its Custom_KpiTrend value. Unknown types throw.
        /// </summary>
        private static string GetUniqueNameKpiItem(Kpi_AreaItemWrapper kpiWrapper)
        {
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
                    throw new System.NotSupportedException();
            }
        }
        /// <summary>
        /// Mirrors GetUniqueNameKpiItem case for case, mapping each control type to the matching
        /// KpiType value.
        /// </summary>
        private static KpiType GetKpiTypeKpiItem(Kpi_AreaItemWrapper kpiWrapper)
        {
            switch (kpiWrapper.Type)
            {
                case KpiControlType.KpiGoal:
                    return KpiType.Goal;
                case KpiControlType.KpiStatus:
                    return KpiType.Status;
                case KpiControlType.KpiTrend:
                    return KpiType.Trend;
                case KpiControlType.KpiValue:
                    return KpiType.Value;

                default:
                    throw new System.NotSupportedException();
            }
        }
        /// <summary>
        /// Combines the member filter, rebuilt from its FilterSet and IsUsed flag, with the custom
        /// data filter produced by GetDataFilter. A null compositeFilter or a null MembersFilter
        /// throws before the result exists.
        /// </summary>
        private static CompositeFilter ConvertCompositeFilter(Composite_FilterWrapper compositeFilter)
        {
            var result = new CompositeFilter()
                             {
                                 MembersFilter =
                                     new MembersFilter(compositeFilter.MembersFilter.FilterSet, compositeFilter.MembersFilter.IsUsed),
                                 CustomFilter = GetDataFilter(compositeFilter.Filter)
                             };
            return result;
        }

        public static DataFilter GetDataFilter(Filter_FilterWrapper filterWrapper)
        {
            // All three family filters are copied whatever the current family is. IsUsed is
            // carried over separately from the choice of active family.
            DataFilter filterModel = new DataFilter
                                               {
                                                   TopFilter = new TopDataFilter(filterWrapper.TopFilter),
                                                   ValueFilter = new ValueDataFilter(filterWrapper.ValueFilter),
                                                   LabelFilter = new LabelDataFilter(filterWrapper.LabelFilter),
                                                   IsUsed = filterWrapper.IsUsed
                                               };
            // Records which of the three copied filters is active. A family value other than top,
            // label or value throws, discarding the filter built above.
            switch (filterWrapper.CurrentFilter)
            {
                case FilterFamilyTypes.TopFilter:
                    filterModel.CurrentDataFilter = DataFilterType.TopFilter;
                    break;
                case FilterFamilyTypes.LabelFilter:
                    filterModel.CurrentDataFilter = DataFilterType.LabelFilter;
                    break;
                case FilterFamilyTypes.ValueFilter:
                    filterModel.CurrentDataFilter = DataFilterType.ValueFilter;
                    break;
                default:
                    throw new System.NotSupportedException();
            }
            return filterModel;
        }

        
    }
}
