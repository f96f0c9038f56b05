// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a SELECT run on a cube of the session's database.
// A cell is the sum of the facts under its tuple, the slicer (WHERE) and the sub-selects of FROM, with the default
// member of each hierarchy that none of them names; a cell of a calculated member (WITH MEMBER: a measure, or a member
// below the All member of another hierarchy) or of a KPI's hidden measure is its value there, a calculated measure's
// before another's.
// On a hierarchy of a sub-select's axis, the axes show only the members of its set, their ascendants and descendants.
// A named set of WITH SET is its set wherever the query names it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleQuery
    {
        private static readonly string[] DefaultCellProperties = { "VALUE", "FORMATTED_VALUE", "CELL_ORDINAL" };
        private static readonly string[] IntrinsicProperties =
        {
            "KEY0", "MEMBER_KEY", "HIERARCHY_UNIQUE_NAME", "LEVEL_UNIQUE_NAME", "PARENT_UNIQUE_NAME", "LEVEL_NUMBER",
            "CHILDREN_CARDINALITY", "MEMBER_TYPE", "CUSTOM_ROLLUP", "UNARY_OPERATOR"
        };

        private readonly SampleSession _session;
        private readonly MdxSelect _select;
        private readonly List<MdxAxis> _axes;
        private readonly List<MdxSet> _axisSets;
        private readonly MdxSet _slicer;
        private readonly List<MdxSet> _subcube = new List<MdxSet>();
        private readonly List<MdxSet> _subAxes = new List<MdxSet>();
        private readonly SampleMember[] _defaults;
        private SampleMember[] _current;
        private readonly Dictionary<string, SampleMember> _calculatedByName = new Dictionary<string, SampleMember>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<SampleMember, MdxExpression> _calculations = new Dictionary<SampleMember, MdxExpression>();

        public SampleQuery(SampleSession session, MdxSelect select)
        {
            _session = session;
            _select = select;

            var from = select;
            while (from.SubSelect != null)
                from = from.SubSelect;
            Cube = session.Database.FindCube(from.CubeName);
            if (Cube == null)
                throw MdxReader.Error("The cube '{0}' does not exist in the database '{1}'.", from.CubeName, session.Database.Name);

            foreach (var calculated in select.CalculatedMembers ?? new List<MdxCalculatedMember>())
            {
                // A name of one part is a measure's; else the parts before the last name its hierarchy.
                var parts = calculated.Name.Parts;
                var hierarchy = parts.Count == 1 ? Cube.Measures : Cube.Find(string.Join(".", parts.Take(parts.Count - 1))) as SampleHierarchy;
                if (hierarchy == null)
                    throw MdxReader.Error("The stand-in OLAP server takes calculated members of a hierarchy's top only: {0} is not one.", calculated.Name.UniqueName);
                var name = parts.Last();
                var member = new SampleMember(hierarchy.Levels[hierarchy.IsMeasures ? 0 : 1], hierarchy.IsMeasures ? null : hierarchy.DefaultMember, null,
                    name.Substring(1, name.Length - 2).Replace("]]", "]"), hierarchy.UniqueName + "." + name) { FormatString = calculated.FormatString };
                _calculatedByName[member.UniqueName] = member;
                _calculatedByName[calculated.Name.UniqueName] = member;
                _calculations[member] = calculated.Value;
            }

            foreach (var kpi in Cube.Kpis.SelectMany(k => k.Calculations))
                _calculations[kpi.Key] = kpi.Value;

            // The slicer and the default members come first: Order asks for cell values while the axes are evaluated.
            _slicer = select.Where == null ? null : Evaluate(select.Where);
            _defaults = Cube.Hierarchies.Select(h => h.DefaultMember).ToArray();
            if (_slicer != null && _slicer.Tuples.Count > 0)
                foreach (var member in _slicer.Tuples[0].Where(m => m.Hierarchy.IsMeasures))
                    _defaults[0] = member;

            for (var sub = select.SubSelect; sub != null; sub = sub.SubSelect)
            {
                var sets = sub.Axes.Select(a => Evaluate(a.Set)).ToList();
                _subAxes.AddRange(sets);
                _subcube.AddRange(sets);
                if (sub.Where != null)
                    _subcube.Add(Evaluate(sub.Where));
            }

            _axes = select.Axes.OrderBy(a => a.Ordinal).ToList();
            if (_axes.Where((a, i) => a.Ordinal != i).Any())
                throw MdxReader.Error("The axes of a query must be numbered from 0 without gaps.");
            _axisSets = _axes.Select(a => Visible(Evaluate(a.Set))).ToList();

            var repeated = _axisSets.SelectMany(s => s.Hierarchies).Concat(_slicer == null ? new SampleHierarchy[0] : _slicer.Hierarchies.ToArray())
                .GroupBy(h => h).FirstOrDefault(g => g.Count() > 1);
            if (repeated != null)
                throw MdxReader.Error("The {0} hierarchy is used more than once in the axes and the slicer.", repeated.Key.UniqueName);
        }

        public SampleCube Cube { get; private set; }

        public MdxSet Evaluate(MdxExpression expression)
        {
            if (expression.IsCall)
                return MdxSetFunctions.Call(this, expression);
            if (expression.Number != null)
                throw MdxReader.Error("A number is not a set.");
            if (expression.Parts == null)
            {
                var sets = expression.Items.Select(Evaluate).ToList();
                return expression.IsSet ? MdxSet.Union(sets) : sets.Aggregate(MdxSet.CrossJoin);
            }

            MdxExpression withSet;
            if (expression.Function == null && _select.NamedSets != null && _select.NamedSets.TryGetValue(expression.UniqueName, out withSet))
                return Evaluate(withSet);

            SampleMember calculatedMember;
            var found = _calculatedByName.TryGetValue(expression.UniqueName, out calculatedMember) ? calculatedMember : Cube.Find(expression.UniqueName);
            if (expression.OfHierarchy)
            {
                if (!(found is SampleLevel) && !(found is SampleMember))
                    throw MdxReader.Error("The HIERARCHY function expects a level or a member: {0} is not one.", expression.UniqueName);
                found = found is SampleLevel ? ((SampleLevel)found).Hierarchy : ((SampleMember)found).Hierarchy;
            }
            if (expression.LevelNumber != null)
            {
                var levels = found is SampleHierarchy ? ((SampleHierarchy)found).Levels : null;
                if (levels == null || expression.LevelNumber >= levels.Count)
                    throw MdxReader.Error("The LEVELS function has no level {0} of {1}.", expression.LevelNumber, expression.UniqueName);
                found = levels[expression.LevelNumber.Value];
            }
            var member = found as SampleMember;
            var level = found as SampleLevel;
            var hierarchy = found as SampleHierarchy;
            var namedSet = found as SampleNamedSet;
            if (found == null)
                throw MdxReader.Error("The object {0} was not found in the cube {1}.", expression.UniqueName, Cube.Name);

            switch (expression.Function)
            {
                case null:
                    if (namedSet != null)
                        return Evaluate(MdxReader.ReadSet(namedSet.Expression));
                    if (member != null)
                        return MdxSet.Of(member.Hierarchy, new[] { member });
                    // A level stands for its members, a hierarchy for its default member.
                    return level != null
                        ? MdxSet.Of(level.Hierarchy, level.Members)
                        : MdxSet.Of(hierarchy, new[] { hierarchy.DefaultMember });
                case "CHILDREN":
                    if (member == null)
                        throw MdxReader.Error("The CHILDREN function expects a member: {0} is not one.", expression.UniqueName);
                    return MdxSet.Of(member.Hierarchy, member.Children);
                case "CURRENTMEMBER":
                case "DEFAULTMEMBER":
                    if (hierarchy == null)
                        throw MdxReader.Error("The {0} function expects a hierarchy: {1} is not one.", expression.Function, expression.UniqueName);
                    return MdxSet.Of(hierarchy, new[] { expression.Function == "DEFAULTMEMBER" ? hierarchy.DefaultMember : Coordinate(new SampleMember[0])[hierarchy.Index] });
                default:
                    if (level != null)
                        return MdxSet.Of(level.Hierarchy, level.Members);
                    if (hierarchy != null)
                        return MdxSet.Of(hierarchy, hierarchy.Members);
                    throw MdxReader.Error("The {0} function expects a hierarchy or a level: {1} is not one.", expression.Function, expression.UniqueName);
            }
        }

        /// <summary>The set evaluated with the tuple's members as the current members of their hierarchies (Generate).</summary>
        public MdxSet InContext(SampleMember[] tuple, MdxExpression set)
        {
            return InContext(Coordinate(tuple), () => Evaluate(set));
        }

        private T InContext<T>(SampleMember[] current, Func<T> evaluate)
        {
            var outer = _current;
            _current = current;
            try
            {
                return evaluate();
            }
            finally
            {
                _current = outer;
            }
        }

        /// <summary>The tuples whose members the sub-selects' axes leave visible.</summary>
        private MdxSet Visible(MdxSet set)
        {
            return new MdxSet(set.Hierarchies, set.Tuples.Where(t => t.All(m => _subAxes.All(s => !s.Hierarchies.Contains(m.Hierarchy)
                || s.Tuples.Any(st => st[s.Hierarchies.IndexOf(m.Hierarchy)].Contains(m) || m.Contains(st[s.Hierarchies.IndexOf(m.Hierarchy)]))))).ToList());
        }

        /// <summary>The current members (the default members outside Generate), with those given in their hierarchies' places.</summary>
        public SampleMember[] Coordinate(IEnumerable<SampleMember> members)
        {
            var coordinate = (SampleMember[])(_current ?? _defaults).Clone();
            foreach (var member in members)
                coordinate[member.Hierarchy.Index] = member;
            return coordinate;
        }

        /// <summary>
        /// The sum of the coordinate's measure over its facts (an int for an Integer measure); null without any. A
        /// calculated member of the coordinate (a calculated measure first) gives the value of its expression there.
        /// </summary>
        public object Value(SampleMember[] coordinate)
        {
            var calculated = coordinate.FirstOrDefault(_calculations.ContainsKey);
            if (calculated != null)
                return Calculate(_calculations[calculated], coordinate);
            var measure = coordinate[0];
            double? sum = null;
            foreach (var fact in FactsUnder(coordinate))
            {
                var value = fact.Values[measure.MeasureIndex];
                if (value.HasValue)
                    sum = (sum ?? 0) + value.Value;
            }
            if (sum == null)
                return null;
            return measure.IsInteger ? (object)(int)Math.Round(sum.Value) : sum.Value;
        }

        /// <summary>
        /// A value at a coordinate, whose members are the current ones meanwhile: a number or a string is itself; a member
        /// or tuple is the cell there (its members in their hierarchies' places; empty for no tuple); COUNT is the number
        /// of tuples of its set (a whole number, as the server's); with + - * / an empty operand counts as 0, and both
        /// empty give an empty value; a comparison (of texts, ignoring case, where one side is a text, else of numbers,
        /// empty as 0), NOT, AND and OR give 1 when they hold, else 0; IsEmpty gives 1 for an empty value, else 0. Iif,
        /// Round, InStr, Left and Right do as the server's; Aggregate is the sum of the value (the cell without one) at its
        /// set's tuples; Rank is the place from 1 of a tuple in a set (0 outside it); PROPERTIES and MEMBER_CAPTION give a
        /// member's caption or property (with TYPED, a number where its text is one).
        /// </summary>
        public object Calculate(MdxExpression value, SampleMember[] coordinate)
        {
            return InContext(coordinate, () =>
            {
                if (value.Number != null)
                    return value.Number.Value;
                if (value.Text != null)
                    return value.Text;
                if (!value.IsCall)
                    return CellOf(value);
                var items = value.Items;
                Func<int, object> argument = i => Calculate(items[i], coordinate);
                switch (value.Function)
                {
                    case "COUNT": return Evaluate(items[0]).Tuples.Count;
                    case "IIF": return Calculate(items[IsTrue(argument(0)) ? 1 : 2], coordinate);
                    case "ROUND": return Math.Round(ToNumber(argument(0)), items.Count > 1 ? (int)ToNumber(argument(1)) : 0);
                    case "AGGREGATE":
                        object total = null;
                        foreach (var tuple in Evaluate(items[0]).Tuples)
                        {
                            var part = items.Count > 1 ? Calculate(items[1], Coordinate(tuple)) : Value(Coordinate(tuple));
                            if (part != null)
                                total = ToNumber(total) + ToNumber(part);
                        }
                        return total;
                    case "RANK":
                        var ranked = Evaluate(items[0]).Tuples.Single();
                        return Evaluate(items[1]).Tuples.FindIndex(t => t.SequenceEqual(ranked)) + 1;
                    case "INSTR": return Text(argument(1)).IndexOf(Text(argument(2)), (int)ToNumber(argument(0)) - 1, StringComparison.Ordinal) + 1;
                    case "LEFT": return new string(Text(argument(0)).Take((int)ToNumber(argument(1))).ToArray());
                    case "RIGHT":
                        var text = Text(argument(0));
                        return text.Substring(Math.Max(0, text.Length - (int)ToNumber(argument(1))));
                    case "ISEMPTY": return argument(0) == null ? 1.0 : 0.0;
                    case "NOT": return IsTrue(argument(0)) ? 0.0 : 1.0;
                    case "MEMBER_CAPTION": return MemberOf(items[0]).Caption;
                    case "PROPERTIES":
                        var property = Property(MemberOf(items[0]), Text(argument(1)));
                        double typed;
                        return items.Count > 2 && items[2].Keyword == "TYPED" && double.TryParse(property, NumberStyles.Float, CultureInfo.InvariantCulture, out typed)
                            ? (object)typed : property;
                    case "AND": return IsTrue(argument(0)) && IsTrue(argument(1)) ? 1.0 : 0.0;
                    case "OR": return IsTrue(argument(0)) || IsTrue(argument(1)) ? 1.0 : 0.0;
                    case "=": return Compare(argument(0), argument(1)) == 0 ? 1.0 : 0.0;
                    case "<>": return Compare(argument(0), argument(1)) != 0 ? 1.0 : 0.0;
                    case "<": return Compare(argument(0), argument(1)) < 0 ? 1.0 : 0.0;
                    case ">": return Compare(argument(0), argument(1)) > 0 ? 1.0 : 0.0;
                    case "<=": return Compare(argument(0), argument(1)) <= 0 ? 1.0 : 0.0;
                    case ">=": return Compare(argument(0), argument(1)) >= 0 ? 1.0 : 0.0;
                    case "+":
                    case "-":
                    case "*":
                    case "/":
                        var left = argument(0);
                        var right = argument(1);
                        if (left == null && right == null)
                            return null;
                        double l = ToNumber(left), r = ToNumber(right);
                        return value.Function == "+" ? l + r : value.Function == "-" ? l - r : value.Function == "*" ? l * r : l / r;
                    default:
                        // A set function's call, such as .Item(n), names a member or tuple.
                        return CellOf(value);
                }
            });
        }

        /// <summary>The number of a value: 0 for an empty one.</summary>
        public static double ToNumber(object value)
        {
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Two values compared as texts (ignoring case) where one is a text, else as numbers (empty as 0).</summary>
        public static int Compare(object left, object right)
        {
            return left is string || right is string
                ? string.Compare(Text(left), Text(right), StringComparison.InvariantCultureIgnoreCase)
                : ToNumber(left).CompareTo(ToNumber(right));
        }

        private static bool IsTrue(object value)
        {
            return ToNumber(value) != 0;
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The cell of the member or tuple that the set expression names, at the current members; empty for none.</summary>
        private object CellOf(MdxExpression set)
        {
            var tuples = Evaluate(set).Tuples;
            if (tuples.Count > 1)
                throw MdxReader.Error("A value must name one member or tuple.");
            return tuples.Count == 0 ? null : Value(Coordinate(tuples[0]));
        }

        /// <summary>The member that a value names; a hierarchy's name stands for its current member.</summary>
        private SampleMember MemberOf(MdxExpression expression)
        {
            var hierarchy = expression.Parts != null && expression.Function == null && expression.LevelNumber == null
                ? (expression.OfHierarchy ? Evaluate(expression).Hierarchies[0] : Cube.Find(expression.UniqueName) as SampleHierarchy)
                : null;
            var set = hierarchy == null ? Evaluate(expression) : MdxSet.Of(hierarchy, new[] { Coordinate(new SampleMember[0])[hierarchy.Index] });
            if (set.Tuples.Count != 1 || set.Hierarchies.Count != 1)
                throw MdxReader.Error("A member's property needs one member.");
            return set.Tuples[0][0];
        }

        /// <summary>
        /// A member's Caption, its Name (the caption, as a Member's Name), its UNIQUE_NAME, or the property of that name of a
        /// level of its hierarchy (null on another level).
        /// </summary>
        private static string Property(SampleMember member, string name)
        {
            if (string.Equals(name, "Caption", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
                return member.Caption;
            if (string.Equals(name, "UNIQUE_NAME", StringComparison.OrdinalIgnoreCase))
                return member.UniqueName;
            var property = member.Hierarchy.Levels.SelectMany(l => l.PropertyNames).FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw MdxReader.Error("The property {0} was not found in the hierarchy {1}.", name, member.Hierarchy.UniqueName);
            string value;
            return member.Properties.TryGetValue(property, out value) ? value : null;
        }

        public CellSet ToCellSet()
        {
            var sizes = _axisSets.Select(s => s.Tuples.Count).ToArray();
            var count = sizes.Aggregate(1, (product, size) => product * size);
            var coordinates = new SampleMember[count][];
            var values = new object[count];
            for (var ordinal = 0; ordinal < count; ordinal++)
            {
                coordinates[ordinal] = Coordinate(_axisSets.SelectMany((s, a) => s.Tuples[PositionOf(ordinal, sizes, a)]));
                values[ordinal] = Value(coordinates[ordinal]);
            }

            // NON EMPTY keeps the positions that have a value against some position of the other axes.
            var kept = _axes.Select((axis, a) => Enumerable.Range(0, sizes[a])
                .Where(p => !axis.NonEmpty || Enumerable.Range(0, count).Any(o => values[o] != null && PositionOf(o, sizes, a) == p))
                .ToList()).ToList();

            var axes = _axes.Select((axis, a) => BuildAxis("Axis" + a, _axisSets[a].Hierarchies,
                kept[a].Select(p => _axisSets[a].Tuples[p]).ToList(), axis.DimensionProperties)).ToList();

            var keptSizes = kept.Select(k => k.Count).ToArray();
            var keptCount = keptSizes.Aggregate(1, (product, size) => product * size);
            var cells = new List<Cell>(keptCount);
            for (var ordinal = 0; ordinal < keptCount; ordinal++)
            {
                var source = 0;
                for (int a = 0, stride = 1; a < sizes.Length; stride *= sizes[a], a++)
                    source += kept[a][PositionOf(ordinal, keptSizes, a)] * stride;
                cells.Add(BuildCell(ordinal, coordinates[source], values[source]));
            }

            return new CellSet(Cube.Name, new AxisCollection(axes), BuildFilterAxis(), new CellCollection(cells));
        }

        /// <summary>The fact rows under the one cell of the query, as columns of the leaf levels and the measures.</summary>
        public DataTable ToDrillthroughTable(int? maxRows)
        {
            if (_axisSets.Any(s => s.Tuples.Count != 1))
                throw MdxReader.Error("DRILLTHROUGH needs a query of one cell.");
            var coordinate = Coordinate(_axisSets.SelectMany(s => s.Tuples[0]));

            var table = new DataTable("DRILLTHROUGH");
            var dimensions = Cube.Hierarchies.Where(h => !h.IsMeasures).ToList();
            foreach (var hierarchy in dimensions)
                table.Columns.Add("[$" + hierarchy.DimensionName + "]." + SampleHierarchy.Bracket(hierarchy.LeafLevel.Name), typeof(string));
            foreach (var measure in Cube.Measures.Members)
                table.Columns.Add(SampleHierarchy.Bracket(Cube.MeasureGroupName) + "." + SampleHierarchy.Bracket(measure.Caption),
                    measure.IsInteger ? typeof(int) : typeof(double));

            foreach (var fact in FactsUnder(coordinate).Take(maxRows ?? int.MaxValue))
            {
                var row = dimensions.Select(h => (object)fact.Leaves[h.Index].Caption)
                    .Concat(Cube.Measures.Members.Select(m => fact.Values[m.MeasureIndex] == null ? DBNull.Value
                        : m.IsInteger ? (object)(int)Math.Round(fact.Values[m.MeasureIndex].Value) : fact.Values[m.MeasureIndex].Value));
                table.Rows.Add(row.ToArray());
            }
            return table;
        }

        private IEnumerable<SampleFact> FactsUnder(SampleMember[] coordinate)
        {
            return _session.Facts(Cube).Where(f => Matches(f, coordinate)
                && (_slicer == null || _slicer.Tuples.Any(t => Matches(f, t)))
                && _subcube.All(s => s.Tuples.Any(t => Matches(f, t))));
        }

        private static bool Matches(SampleFact fact, IEnumerable<SampleMember> members)
        {
            return members.All(m => m.Hierarchy.IsMeasures || m.IsAll || m.Contains(fact.Leaves[m.Hierarchy.Index]));
        }

        /// <summary>The position on an axis of a cell's ordinal: axis 0 varies fastest.</summary>
        private static int PositionOf(int ordinal, int[] sizes, int axis)
        {
            var stride = 1;
            for (var a = 0; a < axis; a++)
                stride *= sizes[a];
            return ordinal / stride % sizes[axis];
        }

        private Cell BuildCell(int ordinal, SampleMember[] coordinate, object value)
        {
            var measure = coordinate[0];
            var formatted = value is IFormattable ? ((IFormattable)value).ToString(measure.FormatString, CultureInfo.InvariantCulture) : Text(value);
            var properties = (_select.CellProperties ?? DefaultCellProperties.ToList()).Select(name =>
            {
                switch (name)
                {
                    case "VALUE": return new CellProperty(name, value);
                    case "FORMATTED_VALUE": return new CellProperty(name, formatted);
                    case "FORMAT_STRING": return new CellProperty(name, measure.FormatString);
                    case "CELL_ORDINAL": return new CellProperty("CellOrdinal", ordinal);
                    // UPDATE CUBE writes a cell of leaf members, none calculated (with the slicer's, which the pivot
                    // editor writes too): such a cell is 1 (CELL_UPDATE_ENABLED; the editor reads the lowest bit), any
                    // other 0.
                    case "UPDATEABLE":
                        var written = coordinate.Select(m => _slicer != null && _slicer.Tuples.Count == 1 ? _slicer.Tuples[0].FirstOrDefault(t => t.Hierarchy == m.Hierarchy) ?? m : m);
                        return new CellProperty(name, written.All(m => m.Children.Count == 0 && !_calculations.ContainsKey(m)) ? 1 : 0);
                    // Colours, fonts and the like: the sample cube defines none.
                    default: return new CellProperty(name, null);
                }
            }).ToList();
            return new Cell(value, formatted, new CellPropertyCollection(properties));
        }

        /// <summary>The slicer's tuples, with the default member of each hierarchy on no axis.</summary>
        private Axis BuildFilterAxis()
        {
            var slicerHierarchies = _slicer == null ? new List<SampleHierarchy>() : _slicer.Hierarchies;
            var rest = Cube.Hierarchies.Except(_axisSets.SelectMany(s => s.Hierarchies)).Except(slicerHierarchies).ToList();
            var tuples = _slicer == null ? new List<SampleMember[]> { new SampleMember[0] } : _slicer.Tuples;
            return BuildAxis("SlicerAxis", slicerHierarchies.Concat(rest).ToList(),
                tuples.Select(t => t.Concat(rest.Select(h => h.DefaultMember)).ToArray()).ToList(), new List<MdxExpression>());
        }

        private Axis BuildAxis(string name, List<SampleHierarchy> hierarchies, List<SampleMember[]> tuples, List<MdxExpression> dimensionProperties)
        {
            var properties = dimensionProperties.Select(ResolveProperty).ToList();
            var positions = tuples.Select((tuple, p) => new Position(new MemberCollection(tuple.Select((member, k) => new Member(member,
                p + 1 < tuples.Count && tuples[p + 1][k].Parent == member,
                p > 0 && member.Parent != null && tuples[p - 1][k].Parent == member.Parent,
                properties.Where(pr => pr.Value == null || pr.Value.Hierarchy == member.Hierarchy)
                    .Select(pr => MemberPropertyOf(member, pr.Key, pr.Value)).ToList())).ToList()))).ToList();
            return new Axis(name, new HierarchyCollection(hierarchies.Select(h => new Hierarchy(h)).ToList()), new PositionCollection(positions));
        }

        /// <summary>A dimension property: its name, and its level (null for KEY0 and the other properties of every member).</summary>
        private KeyValuePair<string, SampleLevel> ResolveProperty(MdxExpression expression)
        {
            var last = expression.Parts.Last();
            var name = last.Substring(1, last.Length - 2).Replace("]]", "]");
            if (expression.Parts.Count == 1 && IntrinsicProperties.Contains(name.ToUpperInvariant()))
                return new KeyValuePair<string, SampleLevel>(name.ToUpperInvariant(), null);

            // Named under its hierarchy, a property is that of the hierarchy's level that has it.
            var owner = Cube.Find(string.Join(".", expression.Parts.Take(expression.Parts.Count - 1)));
            var level = owner is SampleHierarchy
                ? ((SampleHierarchy)owner).Levels.FirstOrDefault(l => l.PropertyNames.Contains(name, StringComparer.OrdinalIgnoreCase))
                : owner as SampleLevel;
            var property = level == null ? null : level.PropertyNames.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw MdxReader.Error("The dimension property {0} was not found in the cube {1}.", expression.UniqueName, Cube.Name);
            return new KeyValuePair<string, SampleLevel>(property, level);
        }

        private static MemberProperty MemberPropertyOf(SampleMember member, string name, SampleLevel level)
        {
            if (level != null)
            {
                string value;
                member.Properties.TryGetValue(name, out value);
                return new MemberProperty(name, level.UniqueName + "." + SampleHierarchy.Bracket(name), member.Level == level ? value : null);
            }

            object intrinsic;
            switch (name)
            {
                case "KEY0":
                case "MEMBER_KEY": intrinsic = member.Key; break;
                case "HIERARCHY_UNIQUE_NAME": intrinsic = member.Hierarchy.UniqueName; break;
                case "LEVEL_UNIQUE_NAME": intrinsic = member.Level.UniqueName; break;
                case "PARENT_UNIQUE_NAME": intrinsic = member.Parent == null ? null : member.Parent.UniqueName; break;
                case "LEVEL_NUMBER": intrinsic = member.Level.Depth; break;
                case "CHILDREN_CARDINALITY": intrinsic = member.Children.Count; break;
                case "MEMBER_TYPE": intrinsic = member.IsAll ? 2 : member.Hierarchy.IsMeasures ? 3 : 1; break;
                // CUSTOM_ROLLUP, UNARY_OPERATOR: the sample cube has no custom rollups.
                default: intrinsic = null; break;
            }
            return new MemberProperty(name, member.Level.UniqueName + "." + SampleHierarchy.Bracket(name), intrinsic);
        }
    }
}
