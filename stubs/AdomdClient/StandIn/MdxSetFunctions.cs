// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: the set functions and the set operators - + : that a
// query may call.
//   Hierarchize(set): the tuples in the hierarchies' order, by the first hierarchy, then the next... (calculated
//     members after the others)
//   DrillDownMember(set1, set2 [, hierarchy] [, RECURSIVE] [, INCLUDE_CALC_MEMBERS]): each tuple of set1 whose members
//     on set2's hierarchies form a tuple of set2 is followed by its children on the hierarchy (set1's first by default),
//     unless a child already follows it; with RECURSIVE the children are drilled the same way.
//   Descendants(member, , SELF|AFTER|SELF_AND_AFTER|LEAVES): the member, or the members below it, or both, or the
//     members without children among them.
//   Order(set, value [, ASC|DESC|BASC|BDESC]): by the value (a number or a text, such as a member or tuple's cell or
//     .MEMBER_CAPTION) with each tuple's members as the current ones; BASC and BDESC sort the tuples alone, ASC and DESC
//     keep each member under its parent and order the siblings.
//   Extract(set, hierarchy, …): the tuples of the set's members on those hierarchies, in their order, without repeats.
//   Generate(set1, set2): set2 evaluated with each tuple of set1 as the current members, the results joined without
//     repeats.
//   Ascendants(member): the member, its parent and so on up to the top. member.Children (a call of CHILDREN on a
//     function's or a call's member, such as h.CurrentMember.Children): its children.
//   StripCalculatedMembers(set): the tuples without calculated members.
//   Iif(condition, set1, set2): set1 when the condition (with the current members) holds, else set2.
//   set1 - set2 and Except(set1, set2): the tuples of set1 that are not in set2, without repeats; set1 + set2 and
//     Union(set1, set2, …): those of all, without repeats; Intersect(set1, set2): those of set1 that are in set2.
//   Subset(set, start [, count]): count tuples (all without it) from the start'th on, counted from 0; none for a start
//     below 0. Head(set [, count]) and Tail(set [, count]): the first and the last count tuples (1
//     without it). set.Item(n): the nth tuple, counted from 0.
//   member1:member2: the members of their level from one to the other, in the level's order.
//   Filter(set, condition): the tuples for which the condition holds, with their members as the current ones.
//   TopCount(set, count [, value]): the count tuples of the largest values, largest first (the first count tuples
//     without a value); TopPercent(set, percent, value): the tuples of the largest values, largest first, until their
//     sum reaches that percent of the set's sum; TopSum(set, sum, value): until their sum reaches that sum.
//     BottomCount, BottomPercent and BottomSum do the same with the smallest values, smallest first (BottomCount
//     without a value: the last count tuples).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal static class MdxSetFunctions
    {
        public static MdxSet Call(SampleQuery query, MdxExpression call)
        {
            switch (call.Function)
            {
                case "-":
                case "EXCEPT":
                    return Except(query.Evaluate(Argument(call, 0)), query.Evaluate(Argument(call, 1)));
                case "+":
                case "UNION":
                    return Distinct(MdxSet.Union(call.Items.Select(query.Evaluate).ToList()));
                case "INTERSECT":
                    var first = query.Evaluate(Argument(call, 0));
                    var second = query.Evaluate(Argument(call, 1));
                    return Distinct(new MdxSet(first.Hierarchies, first.Tuples.Where(t => second.Tuples.Any(s => s.SequenceEqual(t))).ToList()));
                case "SUBSET":
                case "HEAD":
                case "TAIL":
                case "ITEM":
                    // set.Item(n) is the subset of one tuple from n on.
                    var whole = query.Evaluate(Argument(call, 0));
                    var count = (int)(call.Function == "SUBSET" ? Number(query, call, 2, int.MaxValue) : call.Function == "ITEM" ? 1 : Number(query, call, 1, 1));
                    var start = call.Function == "HEAD" ? 0 : call.Function == "TAIL" ? Math.Max(0, whole.Tuples.Count - count) : (int)Number(query, call, 1, 0);
                    return new MdxSet(whole.Hierarchies, start < 0 ? new List<SampleMember[]>() : whole.Tuples.Skip(start).Take(count).ToList());
                case ":":
                    var from = query.Evaluate(Argument(call, 0));
                    var to = query.Evaluate(Argument(call, 1));
                    var level = from.Tuples.Count == 1 && to.Tuples.Count == 1 && from.Tuples[0][0].Level == to.Tuples[0][0].Level ? from.Tuples[0][0].Level : null;
                    if (level == null)
                        throw MdxReader.Error("The : operator expects two members of one level.");
                    var ends = new[] { level.Members.IndexOf(from.Tuples[0][0]), level.Members.IndexOf(to.Tuples[0][0]) };
                    return MdxSet.Of(level.Hierarchy, level.Members.Skip(ends.Min()).Take(Math.Abs(ends[1] - ends[0]) + 1));
                case "FILTER":
                    var filtered = query.Evaluate(Argument(call, 0));
                    return new MdxSet(filtered.Hierarchies, filtered.Tuples
                        .Where(t => SampleQuery.ToNumber(query.Calculate(Argument(call, 1), query.Coordinate(t))) != 0).ToList());
                case "TOPCOUNT":
                case "TOPPERCENT":
                case "TOPSUM":
                case "BOTTOMCOUNT":
                case "BOTTOMPERCENT":
                case "BOTTOMSUM":
                    return Top(query, call);
                case "HIERARCHIZE":
                    if (call.Items.Count > 1)
                        throw MdxReader.Error("The stand-in OLAP server takes Hierarchize with a set only.");
                    var set = query.Evaluate(Argument(call, 0));
                    return new MdxSet(set.Hierarchies, set.Tuples.OrderBy(t => t, Comparer<SampleMember[]>.Create(HierarchyOrder)).ToList());
                case "DRILLDOWNMEMBER":
                    return DrillDownMember(query, call);
                case "DESCENDANTS":
                    return Descendants(query, call);
                case "ORDER":
                    return Order(query, call);
                case "EXTRACT":
                    return Extract(query, call);
                case "GENERATE":
                    if (call.Items.Count > 2)
                        throw MdxReader.Error("The stand-in OLAP server takes Generate with two sets only.");
                    var source = query.Evaluate(Argument(call, 0));
                    return Distinct(MdxSet.Union(source.Tuples.Select(t => query.InContext(t, Argument(call, 1))).ToList()));
                case "ASCENDANTS":
                case "CHILDREN":
                    var member = query.Evaluate(Argument(call, 0));
                    if (member.Tuples.Count != 1 || member.Hierarchies.Count != 1)
                        throw MdxReader.Error("The {0} function expects one member.", call.Function);
                    return MdxSet.Of(member.Hierarchies[0], call.Function == "CHILDREN" ? member.Tuples[0][0].Children : Path(member.Tuples[0][0]).AsEnumerable().Reverse());
                case "STRIPCALCULATEDMEMBERS":
                    var stripped = query.Evaluate(Argument(call, 0));
                    return new MdxSet(stripped.Hierarchies, stripped.Tuples.Where(t => t.All(m => Place(m) != int.MaxValue)).ToList());
                case "IIF":
                    return query.Evaluate(Argument(call, Number(query, call, 0, 0) != 0 ? 1 : 2));
                default:
                    throw MdxReader.Error("The {0} operator is not supported between sets by the stand-in OLAP server.", call.Function);
            }
        }

        private static MdxExpression Argument(MdxExpression call, int index)
        {
            if (call.Items.Count <= index || call.Items[index] == null)
                throw MdxReader.Error("The {0} function expects an argument at position {1}.", call.Function, index + 1);
            return call.Items[index];
        }

        /// <summary>The value argument at that place as a number, at the current members; the default without it.</summary>
        private static double Number(SampleQuery query, MdxExpression call, int index, double missing)
        {
            return call.Items.Count <= index || call.Items[index] == null
                ? missing
                : SampleQuery.ToNumber(query.Calculate(call.Items[index], query.Coordinate(new SampleMember[0])));
        }

        private static MdxSet Top(SampleQuery query, MdxExpression call)
        {
            var set = query.Evaluate(Argument(call, 0));
            var bottom = call.Function.StartsWith("BOTTOM", StringComparison.Ordinal);
            var count = (int)Number(query, call, 1, 0);
            if (call.Items.Count < 3)
                return new MdxSet(set.Hierarchies, set.Tuples.Skip(bottom ? Math.Max(0, set.Tuples.Count - count) : 0).Take(count).ToList());
            var sorted = set.Tuples.Select(t => new { Tuple = t, Value = SampleQuery.ToNumber(query.Calculate(call.Items[2], query.Coordinate(t))) })
                .OrderBy(t => bottom ? t.Value : -t.Value).ToList();
            if (call.Function.EndsWith("COUNT", StringComparison.Ordinal))
                return new MdxSet(set.Hierarchies, sorted.Take(count).Select(t => t.Tuple).ToList());
            var goal = call.Function.EndsWith("SUM", StringComparison.Ordinal) ? Number(query, call, 1, 0) : sorted.Sum(t => t.Value) * Number(query, call, 1, 0) / 100;
            var sum = 0.0;
            return new MdxSet(set.Hierarchies, sorted.TakeWhile(t => (sum += t.Value) - t.Value < goal).Select(t => t.Tuple).ToList());
        }

        private static int HierarchyOrder(SampleMember[] left, SampleMember[] right)
        {
            for (var k = 0; k < left.Length; k++)
            {
                var compared = Place(left[k]).CompareTo(Place(right[k]));
                if (compared != 0)
                    return compared;
            }
            return 0;
        }

        /// <summary>A member's place in its hierarchy; calculated members come after the hierarchy's own.</summary>
        private static int Place(SampleMember member)
        {
            var index = member.Hierarchy.Members.IndexOf(member);
            return index < 0 ? int.MaxValue : index;
        }

        private static MdxSet Distinct(MdxSet set)
        {
            var seen = new HashSet<string>();
            return new MdxSet(set.Hierarchies, set.Tuples.Where(t => seen.Add(string.Join(",", t.Select(m => m.UniqueName)))).ToList());
        }

        private static MdxSet Extract(SampleQuery query, MdxExpression call)
        {
            var set = query.Evaluate(Argument(call, 0));
            var hierarchies = call.Items.Skip(1).Select(a => a == null ? null : query.Cube.Find(a.UniqueName) as SampleHierarchy).ToList();
            var positions = hierarchies.Select(h => set.Hierarchies.IndexOf(h)).ToList();
            if (hierarchies.Count == 0 || positions.Contains(-1))
                throw MdxReader.Error("The hierarchies to extract must be hierarchies of the set.");
            return Distinct(new MdxSet(hierarchies, set.Tuples.Select(t => positions.Select(p => t[p]).ToArray()).ToList()));
        }

        private static MdxSet Except(MdxSet left, MdxSet right)
        {
            if (right.Tuples.Count > 0 && !right.Hierarchies.SequenceEqual(left.Hierarchies))
                throw MdxReader.Error("The sets of the - operator must use the same hierarchies, in the same order.");
            var seen = new HashSet<string>();
            return new MdxSet(left.Hierarchies, left.Tuples
                .Where(t => !right.Tuples.Any(r => r.SequenceEqual(t)) && seen.Add(string.Join(",", t.Select(m => m.UniqueName))))
                .ToList());
        }

        private static MdxSet DrillDownMember(SampleQuery query, MdxExpression call)
        {
            var set = query.Evaluate(Argument(call, 0));
            var targets = query.Evaluate(Argument(call, 1));
            var options = call.Items.Skip(2).Where(a => a != null).ToList();
            var recursive = options.Any(a => a.Keyword == "RECURSIVE");
            var hierarchyName = options.FirstOrDefault(a => a.Keyword != "RECURSIVE" && a.Keyword != "INCLUDE_CALC_MEMBERS");
            var hierarchy = hierarchyName == null ? set.Hierarchies.FirstOrDefault() : query.Cube.Find(hierarchyName.UniqueName) as SampleHierarchy;

            var k = set.Hierarchies.IndexOf(hierarchy);
            var positions = targets.Hierarchies.Select(h => set.Hierarchies.IndexOf(h)).ToList();
            if (k < 0 || positions.Contains(-1))
                throw MdxReader.Error("The hierarchies of the second set and the target of DrillDownMember must be in the first set.");

            var result = new List<SampleMember[]>();
            Action<SampleMember[], bool> add = null;
            add = (tuple, drill) =>
            {
                result.Add(tuple);
                if (!drill || !targets.Tuples.Any(t => positions.Select((p, j) => tuple[p] == t[j]).All(same => same)))
                    return;
                foreach (var child in tuple[k].Children)
                {
                    var drilled = (SampleMember[])tuple.Clone();
                    drilled[k] = child;
                    add(drilled, recursive);
                }
            };
            for (var i = 0; i < set.Tuples.Count; i++)
            {
                var tuple = set.Tuples[i];
                var next = i + 1 < set.Tuples.Count ? set.Tuples[i + 1] : null;
                var childFollows = next != null && next[k].Parent == tuple[k]
                    && Enumerable.Range(0, tuple.Length).All(j => j == k || next[j] == tuple[j]);
                add(tuple, !childFollows);
            }
            return new MdxSet(set.Hierarchies, result);
        }

        private static MdxSet Descendants(SampleQuery query, MdxExpression call)
        {
            var members = query.Evaluate(Argument(call, 0));
            var flag = Argument(call, 2).Keyword;
            if ((call.Items[1] != null) || (flag != "SELF" && flag != "AFTER" && flag != "SELF_AND_AFTER" && flag != "LEAVES") || members.Hierarchies.Count != 1)
                throw MdxReader.Error("The stand-in OLAP server takes Descendants(member, , SELF|AFTER|SELF_AND_AFTER|LEAVES) only.");
            return MdxSet.Of(members.Hierarchies[0], members.Tuples.SelectMany(t => t[0].Hierarchy.Members
                .Where(m => t[0].Contains(m) && (flag == "LEAVES" ? m.Children.Count == 0 : m == t[0] ? flag != "AFTER" : flag != "SELF"))));
        }

        private static MdxSet Order(SampleQuery query, MdxExpression call)
        {
            var set = query.Evaluate(Argument(call, 0));
            var by = Argument(call, 1);
            var flag = call.Items.Count > 2 && call.Items[2] != null ? call.Items[2].Keyword : "ASC";
            var direction = flag == "DESC" || flag == "BDESC" ? -1 : 1;
            Func<IEnumerable<SampleMember>, object> valueOf = members => query.Calculate(by, query.Coordinate(members));

            Comparison<SampleMember[]> compare;
            if (flag == "BASC" || flag == "BDESC")
                compare = (left, right) => direction * SampleQuery.Compare(valueOf(left), valueOf(right));
            else
            {
                // Hierarchy by hierarchy, the paths from the top down to the two members: at the first place they part,
                // the two ancestors (with the tuple's members before them) compare by value, then by hierarchy order; a
                // member comes before its descendants.
                compare = (left, right) =>
                {
                    for (var k = 0; k < left.Length; k++)
                    {
                        var leftPath = Path(left[k]);
                        var rightPath = Path(right[k]);
                        for (var d = 0; d < Math.Min(leftPath.Count, rightPath.Count); d++)
                        {
                            if (leftPath[d] == rightPath[d])
                                continue;
                            var compared = direction * SampleQuery.Compare(valueOf(left.Take(k).Concat(new[] { leftPath[d] })),
                                valueOf(right.Take(k).Concat(new[] { rightPath[d] })));
                            return compared != 0 ? compared : HierarchyOrder(new[] { leftPath[d] }, new[] { rightPath[d] });
                        }
                        if (leftPath.Count != rightPath.Count)
                            return leftPath.Count.CompareTo(rightPath.Count);
                    }
                    return 0;
                };
            }
            return new MdxSet(set.Hierarchies, set.Tuples.OrderBy(t => t, Comparer<SampleMember[]>.Create(compare)).ToList());
        }

        private static List<SampleMember> Path(SampleMember member)
        {
            var path = new List<SampleMember>();
            for (var m = member; m != null; m = m.Parent)
                path.Insert(0, m);
            return path;
        }
    }
}
