/*
 * Removes drill-down actions whose members fall outside a selected set, leaving actions of every
 * other type unchanged. It asks the cube once, with a single MDX query, which drilled members
 * survive the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Lanvafen.Analytics.PivotGrid.Server.Utility
{
    using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
    using Lanvafen.Analytics.WebViewer.Olap;

    internal static class UserActionsManager
    {
        public static List<ActionHeaderDescription> FilterDrillDown(OlapDataProvider dataProvider, string cubeName, string selectedSet, List<ActionHeaderDescription> userActions)
        {
            if (string.IsNullOrEmpty(selectedSet))
            {
                return userActions;
            }

            var dr = userActions.Where(p => p.ActionType == MemberActionType.DrillDown).GroupBy(a => a.Header.HierarchyUniqueName).ToList();

            if (dr.Count == 0)
            {
                return userActions;
            }

            // Each hierarchy's drilled members become one axis, numbered from 2, e.g. two
            // hierarchies give "{[A].[x], [A].[y]} ON 2" and "{[B].[z]} ON 3".
            string exp = string.Join(", ", dr.Select((g, i) => string.Format("{{{0}}} ON {1}\n", string.Join(", ", g.Select(a => a.Header.UniqueName)), i+2)));

            // Axes 0 and 1 are empty, and the subselect restricts the cube to the selected set
            // with calculated members stripped. Only drilled members existing in that space come
            // back on the axes.
            string query = string.Format("SELECT {{}} ON 0, {{}} ON 1, {0} FROM (SELECT STRIPCALCULATEDMEMBERS({1}) ON 0 FROM {2})", exp, selectedSet, cubeName);

            // These diagnostic context values stay set on the thread after the method returns.
            MappedDiagnosticsContext.Set("CubeName", cubeName);
            MappedDiagnosticsContext.Set("Query", query);

            var ds = dataProvider.GetAdomdCellSet(query);

            var res = new HashSet<string>();
            foreach (var axis in ds.Axes)
            {
                foreach (var position in axis.Positions)
                {
                    foreach (var member in position.Members)
                    {
                        res.Add(member.UniqueName);
                    }
                }
            }

            // Drill-down actions are kept only if their member's unique name came back, compared
            // ordinally.
            var drilldownActions = userActions.Where(p => p.ActionType != MemberActionType.DrillDown || res.Contains(p.Header.UniqueName)).ToList();

            return drilldownActions;
        }

    }
}
