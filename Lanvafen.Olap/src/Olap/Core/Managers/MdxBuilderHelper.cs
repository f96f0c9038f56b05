/*
 * Works out which hierarchies a query places on its row and column axes, and fills in missing
 * hierarchy lists of named sets by asking the server. GetQueryHierarchiesInfo walks the column
 * wrappers and then the row wrappers through LoadHierarchies. LoadHierarchies maps each wrapper
 * kind to hierarchy unique names and appends them in wrapper order. EnsureHierarchyInfo is meant
 * to run first, while some set hierarchies are still null. On a background task it sends one MDX
 * query that puts each such set on its own axis, reads the hierarchies back from the returned axes
 * and stores them on the set info objects, then calls onLoaded on the caller's synchronization
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Managers
{
    internal static class MdxBuilderHelper
    {
        /// <summary>
        /// Both lists start empty, so an axis with no wrappers yields an empty list rather than
        /// null; columns are filled before rows, each into its own list.
        /// </summary>
        public static QueryHierarchiesInfo GetQueryHierarchiesInfo(QueryBuilderParameters parameters)
        {
            QueryHierarchiesInfo info = new QueryHierarchiesInfo
            {
                RowHierarchies = new List<string>(),
                ColumnHierarchies = new List<string>()
            };
            foreach (var areaItemWrapper in parameters.AreaWrappersColumns)
            {
                LoadHierarchies(info.ColumnHierarchies, areaItemWrapper, parameters);
            }
            foreach (var areaItemWrapper in parameters.AreaWrappersRows)
            {
                LoadHierarchies(info.RowHierarchies, areaItemWrapper, parameters);
            }
            return info;
        }

        /// <summary>
        /// Appends the unique names that one wrapper puts on an axis; wrapper kinds not tested here
        /// add nothing. A named set whose info is missing, or whose Hierarchies is still null, also
        /// adds nothing, so the result is only complete once EnsureHierarchyInfo has filled those
        /// lists.
        /// </summary>
        internal static void LoadHierarchies(List<string> hierarchies, AreaItemWrapper areaItemWrapper, QueryBuilderParameters queryBuilderParameters)
        {
            if (areaItemWrapper is Hierarchy_AreaItemWrapper)
            {
                hierarchies.Add(((Hierarchy_AreaItemWrapper)areaItemWrapper).UniqueName);
            }
            else if (areaItemWrapper is Level_AreaItemWrapper)
            {
                hierarchies.Add(((Level_AreaItemWrapper)areaItemWrapper).HierarchyUniqueName);
            }
            else if (areaItemWrapper is NamedSet_AreaItemWrapper)
            {
                NamedSet_AreaItemWrapper namedSetAreaItemWrapper = (NamedSet_AreaItemWrapper)areaItemWrapper;
                if (queryBuilderParameters.NamedSets == null)
                {
                    return;
                }
                // SingleOrDefault throws InvalidOperationException if two infos share the name, so
                // set names must be unique in the list.
                NamedSetInfo namedSetInfo = queryBuilderParameters.NamedSets.SingleOrDefault(n => n.Name == namedSetAreaItemWrapper.Name);
                if (namedSetInfo == null)
                {
                    return;
                }
                if (namedSetInfo.Hierarchies != null)
                {
                    hierarchies.AddRange(namedSetInfo.Hierarchies);
                }
            }
            else if (areaItemWrapper is CalculatedNamedSet_AreaItemWrapper)
            {
                CalculatedNamedSet_AreaItemWrapper calcNamedSetAreaItemWrapper = (CalculatedNamedSet_AreaItemWrapper)areaItemWrapper;
                var calculatedNamedSetInfo = queryBuilderParameters.CalculatedNamedSets.SingleOrDefault(i => i.Name == calcNamedSetAreaItemWrapper.Name);
                if (calculatedNamedSetInfo == null)
                {
                    return;
                }
                if (calculatedNamedSetInfo.Hierarchies != null)
                {
                    hierarchies.AddRange(calculatedNamedSetInfo.Hierarchies);
                }
            }
            else if (areaItemWrapper is Values_AreaItemWrapper)
            {
                // A values wrapper stands for the measures, which sit on the fixed [Measures]
                // hierarchy.
                hierarchies.Add("[Measures]");
            }
        }
    }

    public class QueryHierarchiesInfo
    {
        public List<string> RowHierarchies;
        public List<string> ColumnHierarchies;

        /// <summary>
        /// Only COLUMNS and ROWS are held; any other axis throws ArgumentOutOfRangeException. The
        /// stored list itself is returned.
        /// </summary>
        public List<string> GetHierarchies(AxisType axisType)
        {
            switch (axisType)
            {
                case AxisType.COLUMNS:
                    return ColumnHierarchies;
                case AxisType.ROWS:
                    return RowHierarchies;
                default:
                    throw new ArgumentOutOfRangeException("axisType");
            }
        }
    }

    public static class AreaItemWrapperHelper
    {
        /// <summary>
        /// Must be called on a thread that has a SynchronizationContext, such as a UI thread,
        /// because TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
        /// otherwise. The query and the blocking wait run on a thread-pool task. onLoaded is
        /// scheduled after that task on the caller's context whether it found nothing to load,
        /// succeeded or faulted.
        /// </summary>
        public static void EnsureHierarchyInfo(List<AreaItemWrapper> columnItemWrappers, List<AreaItemWrapper> rowItemWrappers,
            CubeDefInfo cubeInfo, List<CalcMemberInfo> calcMemberInfos,
            List<CalculatedNamedSetInfo> calculatedNamedSetInfos, string connection, Interfaces.IDataLoader dataLoader,
            Action onLoaded)
        {
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                List<LoadQHIData> dataList = new List<LoadQHIData>();
                StringBuilder sb = new StringBuilder();
                // Rows come before columns, and that order fixes the axis number each set gets
                // below. Only sets whose Hierarchies is null are queued, and a set that appears
                // twice is queued twice.
                foreach (var areaItemWrapper in rowItemWrappers.Concat(columnItemWrappers))
                {
                    if (areaItemWrapper is NamedSet_AreaItemWrapper)
                    {
                        var namedSetInfo = cubeInfo.GetNamedSet(((NamedSet_AreaItemWrapper)areaItemWrapper).Name);
                        if (namedSetInfo != null && namedSetInfo.Hierarchies == null)
                        {
                            dataList.Add(new LoadQHIData(namedSetInfo));
                        }
                    }
                    else if (areaItemWrapper is CalculatedNamedSet_AreaItemWrapper)
                    {
                        var calcNamedSetAreaItemWrapper = (CalculatedNamedSet_AreaItemWrapper)areaItemWrapper;
                        var calculatedNamedSetInfo =
                            calculatedNamedSetInfos.SingleOrDefault(i => i.Name == calcNamedSetAreaItemWrapper.Name);
                        if (calculatedNamedSetInfo != null && calculatedNamedSetInfo.Hierarchies == null)
                        {
                            dataList.Add(new LoadQHIData(calculatedNamedSetInfo));
                        }
                    }
                }
                // With nothing to resolve, no query is sent and onLoaded still runs. The WITH
                // clause restates every calculated member and calculated set so the calculated
                // sets, and anything they refer to, can be evaluated in this query.
                if (dataList.Count > 0)
                {
                    foreach (var calcMemberInfo in calcMemberInfos)
                    {
                        sb.AppendFormat("\n\tMEMBER {0} AS {1}", calcMemberInfo.Name, calcMemberInfo.Expression);
                    }
                    foreach (var calculatedNamedSetInfo in calculatedNamedSetInfos)
                    {
                        // The doubled braces write literal braces, so a set named S with
                        // expression E comes out as SET S AS {E}.
                        sb.AppendFormat("\n\tSET {0} AS {{{1}}}", calculatedNamedSetInfo.Name, calculatedNamedSetInfo.Expression);
                    }

                    var queryBuilder = new StringBuilder();
                    if (sb.Length > 0)
                    {
                        queryBuilder.AppendFormat("WITH {0}", sb);
                    }
                    // Axes 0 and 1 are left as empty sets, so each queued set takes the next axis
                    // from 2. With two queued sets A and B this gives A ON 2 and B ON 3, joined by
                    // a comma and a newline.
                    var namedSets = string.Join(",\n", dataList.Select((d, i) => string.Format("{0} ON {1}", d.Mdx, i + 2)));
                    queryBuilder.AppendFormat("\nSELECT {{}} ON 0,\n{{}} ON 1,\n{0} FROM {1}",
                        namedSets, OlapHelper.ConvertToQueryStyle(cubeInfo.Name));

                    var command = Helpers.CommandHelper.CreateMdxQueryArgs(connection, queryBuilder.ToString());

                    var loadCellSetTask = dataLoader.CreateLoadCellSetTask(command);
                    // The wait blocks the background task, not the caller's thread. If the load
                    // task faults or is cancelled, Wait throws and faults this task; the sets keep
                    // null lists and onLoaded still runs.
                    loadCellSetTask.Wait();
                    if (loadCellSetTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        int ind = 0;
                        // Skipping the two empty axes lines each remaining axis up with dataList
                        // by position: axis 2 is entry 0, axis 3 is entry 1. The hierarchy unique
                        // names on each axis become that set's list.
                        foreach (var axisData in loadCellSetTask.Result.Axes.Skip(2))
                        {
                            var data = dataList[ind++];
                            data.SetHierarchies(axisData.Hierarchies.Select(h => h.UniqueName).ToList());
                        }
                    }
                }
            });
            task.ContinueWith((t) => onLoaded(), System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Points at either a calculated named set or a cube named set, depending on which
        /// constructor was used; the other field stays null.
        /// </summary>
        struct LoadQHIData
        {
            readonly CalculatedNamedSetInfo CalculatedNamedSetInfo;
            readonly NamedSetInfo NamedSetInfo;

            public LoadQHIData(CalculatedNamedSetInfo calculatedNamedSetInfo)
            {
                // A struct constructor must assign every field, so the struct is cleared first and
                // then its one field is set.
                this = default(LoadQHIData);
                this.CalculatedNamedSetInfo = calculatedNamedSetInfo;
            }
            public LoadQHIData(NamedSetInfo namedSetInfo)
            {
                this = default(LoadQHIData);
                this.NamedSetInfo = namedSetInfo;
            }

            /// <summary>
            /// The fields are references, so this updates the shared info object even when it is
            /// called on a copy of the struct, as the loop above does.
            /// </summary>
            public void SetHierarchies(List<string> hierarchies)
            {
                if (CalculatedNamedSetInfo != null)
                {
                    CalculatedNamedSetInfo.Hierarchies = hierarchies;
                    return;
                }
                if (NamedSetInfo != null)
                {
                    NamedSetInfo.Hierarchies = hierarchies;
                }
            }

            /// <summary>
            /// Name of the set in query form, used as the axis expression; null when neither field
            /// is set.
            /// </summary>
            public string Mdx
            {
                get
                {
                    if (CalculatedNamedSetInfo != null)
                    {
                        return OlapHelper.ConvertToQueryStyle(CalculatedNamedSetInfo.Name);
                    }
                    else if (NamedSetInfo != null)
                    {
                        return OlapHelper.ConvertToQueryStyle(NamedSetInfo.Name);
                    }
                    return null;
                }
            }
        }
    }
}
