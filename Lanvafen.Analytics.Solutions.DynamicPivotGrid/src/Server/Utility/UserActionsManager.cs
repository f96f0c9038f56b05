/*
 * Reduces a list of user actions so that a drill-down is kept only if its member appears in the
 * result of an MDX query restricted to the selected set. Drill-downs are grouped by hierarchy, and
 * each group becomes its own query axis. The member unique names returned on all axes form the set
 * that decides what stays. Actions of other types pass through unchanged. The query context is
 * stored in log4net thread properties before the query runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.BLL.Args;
using Lanvafen.Analytics.WebViewer.Olap;
using System;
using log4net;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility
{
    internal static class UserActionsManager
    {
        public static List<ActionHeaderDescription> FilterDrillDown(OlapDataProvider dataProvider, string cubeName, string selectedSet, List<ActionHeaderDescription> userActions)
        {
            // With no selected set, or no drill-downs, the same list instance is returned and no
            // query is sent.
            if (String.IsNullOrEmpty(selectedSet)) return userActions;

            var drills = userActions.Where(p => p.ActionType == MemberActionType.DrillDown)
                                    .GroupBy(a => a.Header.HierarchyUniqueName).ToList();

            if (drills.Count==0) return userActions;

            // Axes are numbered from 2 because axes 0 and 1 are set to empty below. For example,
            // groups for hierarchies A and B give "{[A].[x], [A].[y]} ON 2\n, {[B].[z]} ON 3\n".
            var axisStr = String.Join(", ", drills.Select((g, i) => String.Format("{{{0}}} ON {1}\n", String.Join(", ", g.Select(a => a.Header.UniqueName)), i + 2)));

            // The subselect limits the cube to the selected set, so drill-down members outside it
            // do not appear on the axes.
            var query = String.Format("SELECT {{}} ON 0, {{}} ON 1, {0} FROM (SELECT {1} ON 0 FROM {2})", axisStr, selectedSet, cubeName);

            LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
            LogicalThreadContext.Properties["CubeName"] = cubeName;
            // The password is masked before the connection string is placed where log entries can
            // pick it up.
            LogicalThreadContext.Properties["Connection string"] = MaskPassword(dataProvider.ConnectionString);
            LogicalThreadContext.Properties["Query"] = query;
            
            var cst = dataProvider.GetAdomdCellSet(query);
            var hashSet = new HashSet<string>();

            foreach (Microsoft.AnalysisServices.AdomdClient.Axis ax in cst.Axes)
            {
                foreach (Microsoft.AnalysisServices.AdomdClient.Position pos in ax.Positions)
                {
                    foreach (Microsoft.AnalysisServices.AdomdClient.Member member in pos.Members)
                    {
                        hashSet.Add(member.UniqueName);    
                    }
                }
            }

            // This builds a new list in the original order.
            var result = userActions.Where(p => p.ActionType != MemberActionType.DrillDown || hashSet.Contains(p.Header.UniqueName)).ToList();

            return result;
        }

        private static string MaskPassword(string connectionString)
        {
            if (connectionString == null) return null;
            // The value may be quoted, and a quoted value may contain semicolons. $1 keeps the
            // key's original casing. For example, Password = "a;b";User ID=u becomes
            // Password=*****;User ID=u.
            return Regex.Replace(connectionString, @"(password|pwd)\s*=\s*(?:""[^""]*""|[^;]*)", "$1=*****", RegexOptions.IgnoreCase);
        }
    }
}
