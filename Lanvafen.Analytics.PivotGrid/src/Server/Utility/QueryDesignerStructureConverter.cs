/*
 * Converts a StateModel of pivot areas, calculated members, calculated named sets and designer
 * settings into AreaItemWrapper lists and related info objects, which it exposes as properties.
 * All conversion happens in the constructor. Each non-null area list goes through ConvertItems,
 * which maps every metadata item by its runtime type in ConvertToItemWrapper. Hierarchies and
 * levels also pull their filters through GetFilters and the filter helpers below it, which
 * translate each source enum value to its wrapper enum one case at a time and throw on any value
 * without a case. The static converters for calculated members and named sets can also be called
 * on their own, and they return null for null input.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Analytics.PivotGrid.Server.Types.Models;
using System.Web;
using Lanvafen.Olap.Core;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    /// <summary>
    /// Holds the result of one conversion. The constructor fills the object once, and only
    /// RotateAxes and MdxDesignerSetting can be reassigned from outside.
    /// </summary>
    public class QueryDesignerStructureConverter
    {
        /// <summary>
        /// All conversion work happens here, so the instance is complete once the constructor
        /// returns.
        /// </summary>
        public QueryDesignerStructureConverter(StateModel stateModel)
        {
            // A null state returns early, leaving every list and CubeName null and RotateAxes
            // false.
            if (stateModel == null)
                return;
            
            // Each area list is converted only when present. A null area leaves its property null
            // rather than an empty list, so readers must test for null.
            if (stateModel.Filters != null)
                this.Filters = this.ConvertItems(stateModel.Filters);

            if (stateModel.Rows != null)
                this.Rows = this.ConvertItems(stateModel.Rows);

            if (stateModel.Columns !=null)
                this.Columns = this.ConvertItems(stateModel.Columns);

            if (stateModel.Data != null)
                this.Data = this.ConvertItems(stateModel.Data);

            // These three calls run even when the source values are null. The calculated member
            // and named set converters pass null through as null, but the designer setting
            // converter reads the setting's fields directly and so needs a non-null
            // QueryDesignerSetting.
            this.CalculatedMembers = ConvertCalculatedMembers(stateModel.CalculatedMembers);
            this.CalculatedNamedSets = ConvertCalculatedNamedSets(stateModel.CalculatedNamedSets);
            this.MdxDesignerSetting = ConvertQueryDesignerSetting(stateModel.QueryDesignerSetting);

            // Both values are copied as they are, with no conversion.
            this.RotateAxes = stateModel.RotateAxes;
            this.CubeName = stateModel.CubeName;

        }
        /// <summary>
        /// This has a public setter, unlike the area lists, so callers may change it after
        /// conversion.
        /// </summary>
        public bool RotateAxes { get; set; }
        /// <summary>
        /// Copied from the state unchanged; it stays null when the state itself was null.
        /// </summary>
        public string CubeName { get; private set; }

        /// <summary>
        /// Each list keeps the order of its source area, with one wrapper per source item. It is
        /// null when the state had no such area.
        /// </summary>
        public List<AreaItemWrapper> Filters { get; private set; }
        public List<AreaItemWrapper> Rows { get; private set; }
        public List<AreaItemWrapper> Columns { get; private set; }
        public List<AreaItemWrapper> Data { get; private set; }
        
        /// <summary>
        /// Null when the state carried no calculated members; otherwise it holds one entry per
        /// source description, in source order.
        /// </summary>
        public List<CalcMemberInfo> CalculatedMembers { get; private set; }
        public List<CalculatedNamedSetInfo> CalculatedNamedSets { get; private set; }

        /// <summary>
        /// Built from the state's QueryDesignerSetting during construction, and publicly settable
        /// afterwards.
        /// </summary>
        public MDXDesignerSettingWrapper MdxDesignerSetting { get; set; }

        /// <summary>
        /// Copies the seven settings field by field into a new wrapper. Nothing is validated or
        /// defaulted, so the wrapper holds exactly the source values.
        /// </summary>
        private MDXDesignerSettingWrapper ConvertQueryDesignerSetting(Storage.BLL.Client.Settings.QueryDesignerSetting queryDesignerSetting)
        {
            return new MDXDesignerSettingWrapper
            {
                HideEmptyColumns = queryDesignerSetting.HideEmptyColumns,
                HideEmptyRows = queryDesignerSetting.HideEmptyRows,
                SubsetCount = queryDesignerSetting.SubsetCount,
                UseVisualTotals = queryDesignerSetting.UseVisualTotals,
                GenerateCustomCalculated = queryDesignerSetting.GenerateCustomCalculated,
                IncludeAllMembers=queryDesignerSetting.IncludeAllMembers,
                IncludeCustomCalculationsInDrillDown=queryDesignerSetting.IncludeCustomCalculationsInDrillDown
            };
        }
        /// <summary>
        /// Reads named sets from raw JSON tokens. Each token is written back to JSON text and
        /// deserialized into a CalculatedNamedSetDescription, and only its Expression and Name are
        /// kept. Null input gives null, and an empty sequence gives an empty list.
        /// </summary>
        public static List<CalculatedNamedSetInfo> ConvertCalculatedNamedSets(IEnumerable<Newtonsoft.Json.Linq.JToken> items)
        {
            if (items == null)
                return null;
            
            var list = new List<CalculatedNamedSetInfo>();
            foreach (JToken item in items)
            {
                // The round trip through item.ToString() lets the description type's own JSON
                // mapping apply. A token whose values cannot be read into that type makes the
                // deserializer throw, which stops the whole conversion.
                var concreteItem = Newtonsoft.Json.JsonConvert.DeserializeObject<CalculatedNamedSetDescription>(item.ToString());
                list.Add(new CalculatedNamedSetInfo
                {
                    Expression = concreteItem.Expression,
                    Name = concreteItem.Name
                });
            }
            return list;
        }
        /// <summary>
        /// This is the JSON-token counterpart of the ConvertCalculatedMembers overload that takes
        /// descriptions. Both build the same CalcMemberInfo from Expression, Name,
        /// NonEmptyBehaviors, FormatString and the optional colors. Null input gives null.
        /// </summary>
        public static List<CalcMemberInfo> ConvertCalculatedMembers(IEnumerable<Newtonsoft.Json.Linq.JToken> items)
        {
            if (items == null)
                return null;
            
            var list = new List<CalcMemberInfo>();
            foreach (JToken item in items)
            {
                var concreteItem = Newtonsoft.Json.JsonConvert.DeserializeObject<CalculatedMemberDescription>(item.ToString());
                // A missing NonEmptyBehaviors is replaced by an empty list, so NonEmptyBehavior on
                // the result is never null.
                var calcMemberInfo = new CalcMemberInfo
                {
                    Expression = concreteItem.Expression,
                    Name = concreteItem.Name,
                    NonEmptyBehavior = concreteItem.NonEmptyBehaviors ?? new List<string>(),
                    FormatString = concreteItem.FormatString,
                };
                // Colors are optional, and a missing BackColor or ForeColor leaves that property
                // unset. A present color is rebuilt channel by channel in A, R, G, B order, so
                // A=255, R=0, G=128, B=0 becomes Color(255, 0, 128, 0).
                if (concreteItem.BackColor != null)
                {
                    calcMemberInfo.BackColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color(concreteItem.BackColor.A,
                        concreteItem.BackColor.R, concreteItem.BackColor.G, concreteItem.BackColor.B);
                }
                if (concreteItem.ForeColor != null)
                {
                    calcMemberInfo.ForeColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color(concreteItem.ForeColor.A,
                        concreteItem.ForeColor.R, concreteItem.ForeColor.G, concreteItem.ForeColor.B);
                }
                list.Add(calcMemberInfo);
            }
            return list;
        }

        /// <summary>
        /// Uses reflection to ask whether the object's runtime CLR type has a public property with
        /// exactly this name. The lookup is case-sensitive and ignores values, so a property that
        /// holds null still counts as existing.
        /// </summary>
        public static bool IsSettingsExist(dynamic settings, string name)
        {
            return settings.GetType().GetProperty(name) != null;
        }

        /// <summary>
        /// Maps each item in order through ConvertToItemWrapper. An empty list gives an empty
        /// result. Any item of an unsupported type throws, so no partial list is ever returned.
        /// </summary>
        private List<AreaItemWrapper> ConvertItems(List<BaseItemMetadata> items)
        {
            var result = new List<AreaItemWrapper>();
            for (var i = 0; i < items.Count; i++)
            {
                var hierarchyItem = items[i] ;
                AreaItemWrapper concreteItem = this.ConvertToItemWrapper(hierarchyItem);
                result.Add(concreteItem);
            }
            return result;
        }

        /// <summary>
        /// Picks the wrapper by the item's runtime type. The first matching test wins, so if one of
        /// these types derives from another, the order of the tests decides the result. Only
        /// hierarchies and levels carry filters, and a null item or an item of any other type
        /// reaches the NotImplementedException at the end.
        /// </summary>
        private AreaItemWrapper ConvertToItemWrapper(BaseItemMetadata metaDataItem)
        {
            AreaItemWrapper wrapper = null;
            // A hierarchy keeps its caption and unique name and converts its CompositeFilter. Even
            // a null filter yields an empty composite wrapper, never null.
            if (metaDataItem is Hierarchy)
            {
                var h = (Hierarchy) metaDataItem;
                wrapper = new Hierarchy_AreaItemWrapper
                {
                    Caption = h.Caption,
                    UniqueName = h.UniqueName,
                    CompositeFilter = GetFilters(h.Filter),
                };
            }
            else if (metaDataItem is Level)
            {
                var level = (Level) metaDataItem;
                // The level's hierarchy name is taken from ParentHirerachyId. Unlike the hierarchy
                // branch, no caption is copied.
                wrapper = new Level_AreaItemWrapper
                {
                    UniqueName = level.UniqueName,
                    HierarchyUniqueName = level.ParentHirerachyId,
                    CompositeFilter = GetFilters(level.Filter),
                };

            }
            else if (metaDataItem is Measure)
            {
                var measure=(Measure) metaDataItem;
                // Only this branch sets AreaItemType explicitly; the other wrappers keep whatever
                // their own constructors set.
                wrapper = new Measure_AreaItemWrapper
                {
                    AreaItemType = AreaItemWrapperType.Measure,
                    UniqueName = measure.UniqueName,
                };

            }
            else if (metaDataItem is ValuesItemQueryDesigner)
            {
                // The values placeholder carries no data, so nothing is read from the source item.
                wrapper = new Values_AreaItemWrapper();
            }
            else if (metaDataItem is SetInfo)
            {
                var set = (SetInfo)metaDataItem;
                // Named sets are copied by Expression and Name only.
                wrapper = new NamedSet_AreaItemWrapper
                {
                    Expression = set.Expression,
                    Name = set.Name
                };
            }
            else if (metaDataItem is KpiItem)
            {
                var kpiItem=(KpiItem) metaDataItem;
                var kpi=new Kpi_AreaItemWrapper();
                // Each KPI part sets only its own Custom_Kpi field plus Type. There is no default
                // case, so an unlisted KpiType still returns a Kpi_AreaItemWrapper, with no
                // Custom_Kpi field filled and Type left at its default.
                switch (kpiItem.KpiType)
                {
                    case KpiType.Goal:
                        kpi.Custom_KpiGoal = kpiItem.UniqueName;
                        kpi.Type = KpiControlType.Goal;
                        break;
                    case KpiType.Status:
                        kpi.Custom_KpiStatus = kpiItem.UniqueName;
                        kpi.Type = KpiControlType.Status;
                        break;
                    case KpiType.Trend:
                        kpi.Custom_KpiTrend = kpiItem.UniqueName;
                        kpi.Type = KpiControlType.Trend;
                        break;
                    case KpiType.Value:
                        kpi.Custom_KpiValue = kpiItem.UniqueName;
                        kpi.Type = KpiControlType.Value;
                        break;
                }
                wrapper = kpi;
            }
            else if (metaDataItem is CalculatedMember)
            {
                // The wrapper refers to the calculated member by Caption and Name only; its
                // expression and formatting are not read here.
                var calcMember=metaDataItem as CalculatedMember;
                wrapper = new CalculatedMember_AreaItemWrapper()
                {
                    Caption = calcMember.Caption,
                    Name = calcMember.Name
                };

                // Gives the shared CalculatedMembers property an empty list if it has none yet,
                // and leaves any existing entries untouched.
                if (CalculatedMembers == null)
                    CalculatedMembers=new List<CalcMemberInfo>();
                
            }
            else if (metaDataItem is CalculatedNamedSet)
            {
                // Calculated named sets are copied by Name and Caption only.
                var calcSet= (CalculatedNamedSet) metaDataItem;
                wrapper = new CalculatedNamedSet_AreaItemWrapper()
                {
                    Name = calcSet.Name,
                    Caption = calcSet.Caption,
                };
            }

            // Reached when no branch matched, including when the item is null, because a type test
            // on null is false.
            if (wrapper == null)
                throw new NotImplementedException();

            return wrapper;
        }

        
        /// <summary>
        /// Builds a composite filter wrapper from up to three independent parts: the member
        /// selection, a single custom filter and the level-based smart filter. Each part is copied
        /// only when present, so an absent part keeps the default that the new
        /// Composite_FilterWrapper gives it. A null filter returns a fresh empty wrapper.
        /// </summary>
        private Composite_FilterWrapper GetFilters(CompositeFilter filter)
        {
            if (filter == null)
                return new Composite_FilterWrapper();

            var filters=new Composite_FilterWrapper();

            // The member set and its IsUsed flag are copied whatever the selection mode.
            if (filter.MembersFilter != null)
            {
                filters.MembersFilter.FilterSet = filter.MembersFilter.Set;
                filters.MembersFilter.IsUsed = filter.MembersFilter.IsUsed;
                // When the member filter is not multi-selection, SelectedInfo is replaced by a
                // single placeholder member whose caption and names are "NA", marked Include. In
                // multi-selection mode SelectedInfo is not assigned here.
                if (!filter.MembersFilter.IsMutliSelection)
                {
                    filters.MembersFilter.SelectedInfo = new List<MemberChoiceSettings>
                    {
                        new MemberChoiceSettings(
                            new MemberData
                            {
                                Caption="NA",
                                HierarchyUniqueName = "NA",
                                UniqueName = "NA"
                            }, SelectStates.Include
                        )
                    };
                }
            }
            // The custom filter is converted whenever it exists, whether used or not, and its
            // IsUsed flag travels inside the result.
            if (filter.CustomFilter != null)
            {
                filters.Filter = GetFilterWrapper(filter.CustomFilter);
            }
            // Unlike the custom filter, the smart filter is converted only when IsUsed is true. An
            // unused one leaves Filters at the wrapper's default.
            if (filter.SmartCustomFilter!=null && filter.SmartCustomFilter.IsUsed)
            {
                filters.Filters = ParseSmartFilter(filter.SmartCustomFilter.Levels);
            }
            return filters;
        }

        /// <summary>
        /// Converts each smart-filter level into one LevelFilter_FilterWrapper, in order. A level's
        /// filters may only be top filters or filter groups. Anything else throws
        /// InvalidOperationException, which aborts the whole conversion.
        /// </summary>
        private static List<LevelFilter_FilterWrapper> ParseSmartFilter(List<LevelFilterDescription> levels)
        {
            var result = new List<LevelFilter_FilterWrapper>();
            foreach (LevelFilterDescription level in levels)
            {
                var lWrapper = new LevelFilter_FilterWrapper();
                // A null Level leaves the wrapper's Level unset, but its filters are still
                // converted.
                if (level.Level != null)
                {
                    lWrapper.Level = new LevelInfo
                    {
                        UniqueName = level.Level.UniqueName,
                        LevelNumber = level.Level.LevelNumber,
                        Caption=level.Level.Caption
                    };
                }
                // Filters are appended to the wrapper's Filters list in the order of the
                // description.
                foreach (var filter in level.Filters)
                {
                    if (filter is TopFilter)
                    {
                        lWrapper.Filters.Add(GetTopFilter((TopFilter)filter));
                    }
                    else if (filter is FilterGroupDescription)
                    {
                        lWrapper.Filters.Add(GetFilterGroup((FilterGroupDescription)filter));
                    }
                    else
                    {
                        // Reached for any entry that is neither a top filter nor a group,
                        // including a null entry.
                        throw new InvalidOperationException();
                    }
                }
                result.Add(lWrapper);
            }
            return result;
        }

        /// <summary>
        /// Converts a logical group and, recursively, every group nested in it, so recursion depth
        /// equals nesting depth. For example, an Or group holding a label filter and an And group
        /// with one value filter becomes an Or LogicalOperation_FilterWrapper. Its Filters hold a
        /// Label_FilterWrapper and an And wrapper, which in turn holds a Value_FilterWrapper.
        /// </summary>
        private static LogicalOperation_FilterWrapper GetFilterGroup(FilterGroupDescription filterGroupDescription)
        {
            var wrapper = new LogicalOperation_FilterWrapper();
            var op = filterGroupDescription.Operation;
            // Each group operation maps one to one, with GroupOperation.Intercept becoming
            // OperationTypes.Intercect. An unlisted value throws InvalidOperationException before
            // any child is read.
            switch (op)
            {
                    case GroupOperation.And:
                        wrapper.Operation = OperationTypes.And;
                        break;
                    case GroupOperation.Except:
                        wrapper.Operation = OperationTypes.Except;
                        break;
                    case GroupOperation.Intercept:
                        wrapper.Operation = OperationTypes.Intercect;
                        break;
                    case GroupOperation.Or:
                        wrapper.Operation = OperationTypes.Or;
                        break;
                default:
                    throw new InvalidOperationException();
            }
            // Inside a group only label, value and nested group filters are accepted. A top filter
            // here falls into the else branch and throws, although ParseSmartFilter accepts one
            // directly under a level.
            foreach (var filter in filterGroupDescription.Filters)
            {
                if (filter is LabelFilter)
                {
                    wrapper.Filters.Add(GetLabelFilter((LabelFilter)filter));
                }
                else if (filter is ValueFilter)
                {
                    wrapper.Filters.Add(GetValueFilter((ValueFilter)filter));
                }
                else if (filter is FilterGroupDescription)
                {
                    wrapper.Filters.Add(GetFilterGroup((FilterGroupDescription)filter));
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            return wrapper;
        }

        /// <summary>
        /// Copies the measure and both bounds unchanged, whatever the comparison. A Between filter
        /// with Num1 = 10 and Num2 = 20 becomes a ValueFilterTypes.Between wrapper with the same
        /// two numbers, and for single-bound comparisons Num2 is still carried along.
        /// </summary>
        private static Value_FilterWrapper GetValueFilter(ValueFilter valueFilter)
        {
            var vWrapper = new Value_FilterWrapper
            {
                MeasureUniqueName = valueFilter.MeasureUniqueName,
                Num1 = valueFilter.Num1,
                Num2 = valueFilter.Num2
            };
            // The ten listed names match one to one between the two enums, and a value with no
            // case throws NotImplementedException.
            switch (valueFilter.FilterType)
            {
                case ValueDataFilterType.Between:
                    vWrapper.FilterType = ValueFilterTypes.Between;
                    break;
                case ValueDataFilterType.BetweenEx:
                    vWrapper.FilterType = ValueFilterTypes.BetweenEx;
                    break;
                case ValueDataFilterType.Equal:
                    vWrapper.FilterType = ValueFilterTypes.Equal;
                    break;
                case ValueDataFilterType.GreaterThan:
                    vWrapper.FilterType = ValueFilterTypes.GreaterThan;
                    break;
                case ValueDataFilterType.GreaterThanOrEqual:
                    vWrapper.FilterType = ValueFilterTypes.GreaterThanOrEqual;
                    break;
                case ValueDataFilterType.LessThan:
                    vWrapper.FilterType = ValueFilterTypes.LessThan;
                    break;
                case ValueDataFilterType.LessThanOrEqual:
                    vWrapper.FilterType = ValueFilterTypes.LessThanOrEqual;
                    break;
                case ValueDataFilterType.NotBetween:
                    vWrapper.FilterType = ValueFilterTypes.NotBetween;
                    break;
                case ValueDataFilterType.NotBetweenEx:
                    vWrapper.FilterType = ValueFilterTypes.NotBetweenEx;
                    break;
                case ValueDataFilterType.NotEqual:
                    vWrapper.FilterType = ValueFilterTypes.NotEqual;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return vWrapper;
        }

        /// <summary>
        /// Copies the count and measure, then maps target and direction in two separate switches.
        /// The target switch runs first, so an unknown target throws before the direction is looked
        /// at.
        /// </summary>
        private static Top_FilterWrapper GetTopFilter(TopFilter topFilter)
        {
            var tWrapper = new Top_FilterWrapper
            {
                Count = topFilter.Count,
                MeasureUniqueName = topFilter.MeasureUniqueName,
            };
            switch (topFilter.FilterTarget)
            {
                case TopDataFilterTargetType.AllRows:
                    tWrapper.FilterTarget = TopFilterTargetTypes.AllRows;
                    break;
                case TopDataFilterTargetType.CurrentRow:
                    tWrapper.FilterTarget = TopFilterTargetTypes.CurrentRow;
                    break;
                case TopDataFilterTargetType.LastMember:
                    tWrapper.FilterTarget = TopFilterTargetTypes.LastMember;
                    break;
                default:
                    throw new NotImplementedException();
            }
            switch (topFilter.FilterType)
            {
                case TopDataFilterType.Bottom:
                    tWrapper.FilterType = TopFilterTypes.Bottom;
                    break;
                case TopDataFilterType.Top:
                    tWrapper.FilterType = TopFilterTypes.Top;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return tWrapper;
        }

        /// <summary>
        /// Copies the property name and both text operands unchanged, then maps the comparison kind
        /// one to one. Sixteen kinds are listed, and any other kind throws NotImplementedException.
        /// </summary>
        private static Label_FilterWrapper GetLabelFilter(LabelFilter labelFilter)
        {
            var lWrapper = new Label_FilterWrapper
            {
                LevelPropertyName = labelFilter.LevelPropertyName,
                Text1 = labelFilter.Text1,
                Text2 = labelFilter.Text2
            };
            switch (labelFilter.FilterType)
            {
                case LabelDataFilterType.BeginWith:
                    lWrapper.FilterType = LabelFilterTypes.BeginWith;
                    break;
                case LabelDataFilterType.Between:
                    lWrapper.FilterType = LabelFilterTypes.Between;
                    break;
                case LabelDataFilterType.BetweenEx:
                    lWrapper.FilterType = LabelFilterTypes.BetweenEx;
                    break;
                case LabelDataFilterType.Contain:
                    lWrapper.FilterType = LabelFilterTypes.Contain;
                    break;
                case LabelDataFilterType.EndWith:
                    lWrapper.FilterType = LabelFilterTypes.EndWith;
                    break;
                case LabelDataFilterType.Equal:
                    lWrapper.FilterType = LabelFilterTypes.Equal;
                    break;
                case LabelDataFilterType.GreaterThan:
                    lWrapper.FilterType = LabelFilterTypes.GreaterThan;
                    break;
                case LabelDataFilterType.GreaterThanOrEqual:
                    lWrapper.FilterType = LabelFilterTypes.GreaterThanOrEqual;
                    break;
                case LabelDataFilterType.LessThan:
                    lWrapper.FilterType = LabelFilterTypes.LessThan;
                    break;
                case LabelDataFilterType.LessThanOrEqual:
                    lWrapper.FilterType = LabelFilterTypes.LessThanOrEqual;
                    break;
                case LabelDataFilterType.NotBeginWith:
                    lWrapper.FilterType = LabelFilterTypes.NotBeginWith;
                    break;
                case LabelDataFilterType.NotBetween:
                    lWrapper.FilterType = LabelFilterTypes.NotBetween;
                    break;
                case LabelDataFilterType.NotBetweenEx:
                    lWrapper.FilterType = LabelFilterTypes.NotBetweenEx;
                    break;
                case LabelDataFilterType.NotContain:
                    lWrapper.FilterType = LabelFilterTypes.NotContain;
                    break;
                case LabelDataFilterType.NotEndWith:
                    lWrapper.FilterType = LabelFilterTypes.NotEndWith;
                    break;
                case LabelDataFilterType.NotEqual:
                    lWrapper.FilterType = LabelFilterTypes.NotEqual;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return lWrapper;
        }

        /// <summary>
        /// Converts the single active custom filter. CurrentDataFilter decides which of TopFilter,
        /// LabelFilter or ValueFilter is read, and CurrentFilter is set to the matching family.
        /// Only that sub-filter is filled on the result; the other two keep the wrapper's defaults.
        /// The chosen sub-filter must be present, because its fields are read without a null test.
        /// </summary>
        private Filter_FilterWrapper GetFilterWrapper(DataFilter dataFilter)
        {
            var filterWrapper = new Filter_FilterWrapper();
            filterWrapper.IsUsed = dataFilter.IsUsed;
            // The mappings inside these cases match GetTopFilter, GetLabelFilter and
            // GetValueFilter line for line. A new enum value therefore has to be added in both
            // places before both paths accept it.
            switch (dataFilter.CurrentDataFilter)
            {
                case DataFilterType.TopFilter:
                    filterWrapper.CurrentFilter = FilterFamilyTypes.Top;
                    filterWrapper.TopFilter = new Top_FilterWrapper
                    {
                        Count = dataFilter.TopFilter.Count,
                        MeasureUniqueName = dataFilter.TopFilter.MeasureUniqueName,
                    };
                    // Target is mapped before direction, as in GetTopFilter.
                    switch (dataFilter.TopFilter.FilterTarget)
                    {
                        case TopDataFilterTargetType.AllRows:
                            filterWrapper.TopFilter.FilterTarget = TopFilterTargetTypes.AllRows;
                            break;
                        case TopDataFilterTargetType.CurrentRow:
                            filterWrapper.TopFilter.FilterTarget = TopFilterTargetTypes.CurrentRow;
                            break;
                        case TopDataFilterTargetType.LastMember:
                            filterWrapper.TopFilter.FilterTarget = TopFilterTargetTypes.LastMember;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    switch (dataFilter.TopFilter.FilterType)
                    {
                        case TopDataFilterType.Bottom:
                            filterWrapper.TopFilter.FilterType = TopFilterTypes.Bottom;
                            break;
                        case TopDataFilterType.Top:
                            filterWrapper.TopFilter.FilterType = TopFilterTypes.Top;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    break;
                // The label wrapper is built in a local and stored in LabelFilter only after its
                // kind is mapped, so an unmapped kind throws before anything is stored. The value
                // branch below follows the same pattern.
                case DataFilterType.LabelFilter:
                    filterWrapper.CurrentFilter = FilterFamilyTypes.Label;
                    var lWrapper = new Label_FilterWrapper
                    {
                        LevelPropertyName = dataFilter.LabelFilter.LevelPropertyName,
                        Text1 = dataFilter.LabelFilter.Text1,
                        Text2 = dataFilter.LabelFilter.Text2
                    };
                    switch (dataFilter.LabelFilter.FilterType)
                    {
                        case LabelDataFilterType.BeginWith:
                            lWrapper.FilterType = LabelFilterTypes.BeginWith;
                            break;
                        case LabelDataFilterType.Between:
                            lWrapper.FilterType = LabelFilterTypes.Between;
                            break;
                        case LabelDataFilterType.BetweenEx:
                            lWrapper.FilterType = LabelFilterTypes.BetweenEx;
                            break;
                        case LabelDataFilterType.Contain:
                            lWrapper.FilterType = LabelFilterTypes.Contain;
                            break;
                        case LabelDataFilterType.EndWith:
                            lWrapper.FilterType = LabelFilterTypes.EndWith;
                            break;
                        case LabelDataFilterType.Equal:
                            lWrapper.FilterType = LabelFilterTypes.Equal;
                            break;
                        case LabelDataFilterType.GreaterThan:
                            lWrapper.FilterType = LabelFilterTypes.GreaterThan;
                            break;
                        case LabelDataFilterType.GreaterThanOrEqual:
                            lWrapper.FilterType = LabelFilterTypes.GreaterThanOrEqual;
                            break;
                        case LabelDataFilterType.LessThan:
                            lWrapper.FilterType = LabelFilterTypes.LessThan;
                            break;
                        case LabelDataFilterType.LessThanOrEqual:
                            lWrapper.FilterType = LabelFilterTypes.LessThanOrEqual;
                            break;
                        case LabelDataFilterType.NotBeginWith:
                            lWrapper.FilterType = LabelFilterTypes.NotBeginWith;
                            break;
                        case LabelDataFilterType.NotBetween:
                            lWrapper.FilterType = LabelFilterTypes.NotBetween;
                            break;
                        case LabelDataFilterType.NotBetweenEx:
                            lWrapper.FilterType = LabelFilterTypes.NotBetweenEx;
                            break;
                        case LabelDataFilterType.NotContain:
                            lWrapper.FilterType = LabelFilterTypes.NotContain;
                            break;
                        case LabelDataFilterType.NotEndWith:
                            lWrapper.FilterType = LabelFilterTypes.NotEndWith;
                            break;
                        case LabelDataFilterType.NotEqual:
                            lWrapper.FilterType = LabelFilterTypes.NotEqual;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    filterWrapper.LabelFilter = lWrapper;
                    break;
                case DataFilterType.ValueFilter:
                    filterWrapper.CurrentFilter = FilterFamilyTypes.Value;
                    var vWrapper = new Value_FilterWrapper
                    {
                        MeasureUniqueName = dataFilter.ValueFilter.MeasureUniqueName,
                        Num1 = dataFilter.ValueFilter.Num1,
                        Num2 = dataFilter.ValueFilter.Num2
                    };
                    switch (dataFilter.ValueFilter.FilterType)
                    {
                        case ValueDataFilterType.Between:
                            vWrapper.FilterType = ValueFilterTypes.Between;
                            break;
                        case ValueDataFilterType.BetweenEx:
                            vWrapper.FilterType = ValueFilterTypes.BetweenEx;
                            break;
                        case ValueDataFilterType.Equal:
                            vWrapper.FilterType = ValueFilterTypes.Equal;
                            break;
                        case ValueDataFilterType.GreaterThan:
                            vWrapper.FilterType = ValueFilterTypes.GreaterThan;
                            break;
                        case ValueDataFilterType.GreaterThanOrEqual:
                            vWrapper.FilterType = ValueFilterTypes.GreaterThanOrEqual;
                            break;
                        case ValueDataFilterType.LessThan:
                            vWrapper.FilterType = ValueFilterTypes.LessThan;
                            break;
                        case ValueDataFilterType.LessThanOrEqual:
                            vWrapper.FilterType = ValueFilterTypes.LessThanOrEqual;
                            break;
                        case ValueDataFilterType.NotBetween:
                            vWrapper.FilterType = ValueFilterTypes.NotBetween;
                            break;
                        case ValueDataFilterType.NotBetweenEx:
                            vWrapper.FilterType = ValueFilterTypes.NotBetweenEx;
                            break;
                        case ValueDataFilterType.NotEqual:
                            vWrapper.FilterType = ValueFilterTypes.NotEqual;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    filterWrapper.ValueFilter = vWrapper;
                    break;
                // Any filter kind other than top, label or value throws, even when IsUsed is
                // false.
                default:
                    throw new NotImplementedException();
            }
            return filterWrapper;
        }

        /// <summary>
        /// Turns a dynamic JSON item into a metadata object based on its type field. The whole item
        /// is written back to JSON text and deserialized into the matching class, so its other
        /// fields must fit that class. The result comes back typed as object.
        /// </summary>
        private object ConvertToMetaDataItem(dynamic jsItemObject)
        {
            dynamic d = jsItemObject;
            // The tag is compared case-sensitively against the exact strings below. A null tag or
            // one not listed reaches default and throws NotImplementedException.
            string searchType = jsItemObject.type;
            switch (searchType)
            {
                    case "hierarchy":
                        return JsonConvert.DeserializeObject<Hierarchy>(d.ToString());
                    case "level":
                        return JsonConvert.DeserializeObject<Level>(d.ToString());
                    case "measure":
                        return JsonConvert.DeserializeObject<Measure>(d.ToString());
                    // A values item is created fresh, and its JSON content is not read.
                    case "values":
                        return new ValuesItemQueryDesigner();
                    case "namedSet":
                        return JsonConvert.DeserializeObject<SetInfo>(d.ToString());
                    case "kpiItem":
                        return JsonConvert.DeserializeObject<KpiItem>(d.ToString());
                    case "calculatedMember":
                        return JsonConvert.DeserializeObject<CalculatedMember>(d.ToString());

                    case "calculatedNamedSet":
                        return JsonConvert.DeserializeObject<CalculatedNamedSet>(d.ToString());
                default:
                    throw new NotImplementedException();
            }

        }
        /// <summary>
        /// Gives the same result as the JSON-token overload, but starts from descriptions that are
        /// already deserialized. Null gives null and an empty list gives an empty list.
        /// NonEmptyBehaviors falls back to an empty list, and each color is rebuilt only when
        /// present, in A, R, G, B order.
        /// </summary>
        public static List<CalcMemberInfo> ConvertCalculatedMembers(List<CalculatedMemberDescription> list)
        {
            if (list == null)
                return null;

            List<CalcMemberInfo>calcMembers=new List<CalcMemberInfo>();
            foreach (CalculatedMemberDescription memberDescription in list)
            {
                var calcMemberInfo = new CalcMemberInfo
                {
                    Expression = memberDescription.Expression,
                    Name = memberDescription.Name,
                    NonEmptyBehavior = memberDescription.NonEmptyBehaviors ?? new List<string>(),
                    FormatString = memberDescription.FormatString,
                };
                if (memberDescription.BackColor != null)
                {
                    calcMemberInfo.BackColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color(memberDescription.BackColor.A,
                        memberDescription.BackColor.R, memberDescription.BackColor.G, memberDescription.BackColor.B);
                }
                if (memberDescription.ForeColor != null)
                {
                    calcMemberInfo.ForeColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color(memberDescription.ForeColor.A,
                        memberDescription.ForeColor.R, memberDescription.ForeColor.G, memberDescription.ForeColor.B);
                }

                calcMembers.Add(calcMemberInfo);
            }
            return calcMembers;

        }


        /// <summary>
        /// Builds named-set info from calculated member descriptions, keeping only the Expression
        /// and Name of each, in source order. Format strings, colors and non-empty behaviors on the
        /// descriptions are not carried over. Null gives null.
        /// </summary>
        public static List<CalculatedNamedSetInfo> ConvertCalculatedNamedSets(List<CalculatedMemberDescription> list)
        {
            if (list == null)
                return null;

            List<CalculatedNamedSetInfo> calcMembers = new List<CalculatedNamedSetInfo>();
            foreach (CalculatedMemberDescription memberDescription in list)
            {
                calcMembers.Add(new CalculatedNamedSetInfo
                {
                    Expression = memberDescription.Expression,
                    Name = memberDescription.Name
                });
            }
            return calcMembers;

        }

    }
}
