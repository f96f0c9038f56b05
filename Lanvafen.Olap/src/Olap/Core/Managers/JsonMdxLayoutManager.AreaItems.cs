using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Managers
{
    public partial class JsonMdxLayoutManager
    {
        /// <summary>
        /// Sets AreaItemType on each item from its class, so the JSON form of a layout read from XML
        /// says what each item is. Items whose kind has no AreaItemWrapperType (levels, KPIs, named
        /// sets) keep theirs.
        /// </summary>
        public static void FixAreaItemWrapperTypeInMdxLayoutWrapper(List<AreaItemWrapper> areaItemWrappers)
        {
            foreach (var wrapper in areaItemWrappers)
            {
                if (wrapper is Hierarchy_AreaItemWrapper)
                    wrapper.AreaItemType = AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                else if (wrapper is Measure_AreaItemWrapper)
                    wrapper.AreaItemType = AreaItemWrapperType.Measure_AreaItemWrapper;
                else if (wrapper is Values_AreaItemWrapper)
                    wrapper.AreaItemType = AreaItemWrapperType.Values_AreaItemWrapper;
                else if (wrapper is CalculatedMember_AreaItemWrapper)
                    wrapper.AreaItemType = AreaItemWrapperType.CalculatedMember_AreaItemWrapper;
                else if (wrapper is CalculatedNamedSet_AreaItemWrapper)
                    wrapper.AreaItemType = AreaItemWrapperType.CalculatedNamedSet_AreaItemWrapper;
            }
        }

        /// <summary>
        /// The area items of a layout from their flat JSON form, each as the class its AreaItemType
        /// names. A null list (an area the client did not send) gives an empty one.
        /// </summary>
        public static List<AreaItemWrapper> BuildAreaWrappers(List<MdxItemWrapper> items)
        {
            var result = new List<AreaItemWrapper>();
            foreach (var item in items ?? new List<MdxItemWrapper>())
            {
                AreaItemWrapper wrapper;
                switch (item.AreaItemType)
                {
                    case AreaItemWrapperType.Measure_AreaItemWrapper:
                    case AreaItemWrapperType.Measure:
                        wrapper = new Measure_AreaItemWrapper { UniqueName = item.UniqueName };
                        break;
                    case AreaItemWrapperType.Values_AreaItemWrapper:
                        wrapper = new Values_AreaItemWrapper();
                        break;
                    case AreaItemWrapperType.CalculatedMember_AreaItemWrapper:
                        wrapper = new CalculatedMember_AreaItemWrapper { Name = item.Name };
                        break;
                    case AreaItemWrapperType.CalculatedNamedSet_AreaItemWrapper:
                        wrapper = new CalculatedNamedSet_AreaItemWrapper { Name = item.Name };
                        break;
                    default:
                        wrapper = new Hierarchy_AreaItemWrapper
                        {
                            UniqueName = item.UniqueName,
                            CompositeFilter = item.Filter ?? new Composite_FilterWrapper()
                        };
                        break;
                }
                wrapper.Caption = item.Caption;
                wrapper.AreaItemType = item.AreaItemType;
                result.Add(wrapper);
            }
            return result;
        }

        /// <summary>
        /// The calculated members of a layout from their JSON form; a member's place in the list is
        /// its place in the WITH clause.
        /// </summary>
        public static List<CalcMemberInfo> BuildListCalcMemberInfo(List<MdxItemWrapper> items)
        {
            return (items ?? new List<MdxItemWrapper>()).Select((item, index) => new CalcMemberInfo
            {
                Name = item.Name,
                Expression = item.Expression,
                FormatString = item.FormatString,
                BackColor = item.BackColor,
                ForeColor = item.ForeColor,
                Order = index
            }).ToList();
        }

        public static List<CalculatedNamedSetInfo> BuildListCalculatedNamedSetInfo(List<MdxItemWrapper> items)
        {
            return (items ?? new List<MdxItemWrapper>())
                .Select(item => new CalculatedNamedSetInfo { Name = item.Name, Expression = item.Expression }).ToList();
        }

        private WriteBackSettingWrapper GetJsonWriteBackSettingWrapper(dynamic data)
        {
            var result = new WriteBackSettingWrapper();
            if (data != null)
            {
                result.MethodAllocation = data.MethodAllocation;
                result.ValueAllocate = data.ValueAllocate;
                result.WeighExpression = data.WeighExpression;
            }
            return result;
        }
    }
}
