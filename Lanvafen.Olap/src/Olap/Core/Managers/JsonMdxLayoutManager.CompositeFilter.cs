/*
 * Converts a dynamic description of a composite filter into a typed Composite_FilterWrapper graph.
 * The graph holds a members filter and a condition filter, and the condition filter holds top,
 * value and label settings. A null input yields null instead of a wrapper.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using Lanvafen.Olap.Core.Wrappers;
using Newtonsoft.Json.Linq;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Metadata;
using Newtonsoft.Json;

namespace Lanvafen.Olap.Core.Managers
{
    public partial class JsonMdxLayoutManager
    {
        /// <summary>
        /// The values are read through dynamic binding, so each one is converted to the wrapper
        /// property's type at run time, and a value that cannot be converted throws there.
        /// </summary>
        private Composite_FilterWrapper CreateCompositeFilter(dynamic data)
        {
            // Only the root object is checked for null. MembersFilter, Filter, TopFilter,
            // ValueFilter and LabelFilter must all be present, because a member read on a null
            // dynamic throws.
            if (data != null)
            {
                // Every nested wrapper is built, whatever each IsUsed flag says, so callers get a
                // full graph in which each part's use is decided by its own IsUsed flag.
                Composite_FilterWrapper result = new Composite_FilterWrapper()
                {
                    IsUsed = data.IsUsed,
                    MembersFilter = new Members_FilterWrapper()
                    {
                        FilterSet = data.MembersFilter.FilterSet,
                        IsUsed = data.MembersFilter.IsUsed
                    },
                    Filter = new Filter_FilterWrapper()
                    {
                        IsUsed = data.Filter.IsUsed,
                        CurrentFilter = data.Filter.CurrentFilter,
                        TopFilter = new Top_FilterWrapper()
                        {
                            FilterType = data.Filter.TopFilter.FilterType,
                            Count = data.Filter.TopFilter.Count,
                            FilterTarget = data.Filter.TopFilter.FilterTarget,
                            MeasureUniqueName = data.Filter.TopFilter.MeasureUniqueName
                        },
                        ValueFilter = new Value_FilterWrapper()
                        {
                            FilterType = data.Filter.ValueFilter.FilterType,
                            Num1 = data.Filter.ValueFilter.Num1,
                            Num2 = data.Filter.ValueFilter.Num2,
                            MeasureUniqueName = data.Filter.ValueFilter.MeasureUniqueName
                        },
                        LabelFilter = new Label_FilterWrapper()
                        {
                            FilterType = data.Filter.LabelFilter.FilterType,
                            Text1 = data.Filter.LabelFilter.Text1,
                            Text2 = data.Filter.LabelFilter.Text2,
                            LevelPropertyName = data.Filter.LabelFilter.LevelPropertyName
                        }
                    } 
                };
                return result;
            }
            // Callers must handle null, which stands for no composite filter in the input.
            return null;
        }
    }
}
