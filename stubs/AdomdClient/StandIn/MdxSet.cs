// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: the value of a set expression, its tuples over its
// hierarchies.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxSet
    {
        public MdxSet(List<SampleHierarchy> hierarchies, List<SampleMember[]> tuples)
        {
            Hierarchies = hierarchies;
            Tuples = tuples;
        }

        public List<SampleHierarchy> Hierarchies { get; private set; }

        /// <summary>Each tuple has a member of each hierarchy, in the hierarchies' order.</summary>
        public List<SampleMember[]> Tuples { get; private set; }

        public static MdxSet Of(SampleHierarchy hierarchy, IEnumerable<SampleMember> members)
        {
            return new MdxSet(new List<SampleHierarchy> { hierarchy }, members.Select(m => new[] { m }).ToList());
        }

        /// <summary>The tuples of the sets in order, duplicates kept, as {…} gives them; all run over the same hierarchies.</summary>
        public static MdxSet Union(List<MdxSet> sets)
        {
            var withHierarchies = sets.Where(s => s.Hierarchies.Count > 0).ToList();
            var hierarchies = withHierarchies.Select(s => s.Hierarchies).FirstOrDefault() ?? new List<SampleHierarchy>();
            if (withHierarchies.Any(s => !s.Hierarchies.SequenceEqual(hierarchies)))
                throw MdxReader.Error("Members, tuples or sets in a set must use the same hierarchies, in the same order.");
            return new MdxSet(hierarchies, sets.SelectMany(s => s.Tuples).ToList());
        }

        public static MdxSet CrossJoin(MdxSet left, MdxSet right)
        {
            var repeated = left.Hierarchies.Intersect(right.Hierarchies).FirstOrDefault();
            if (repeated != null)
                throw MdxReader.Error("The {0} hierarchy is used more than once in the Crossjoin function.", repeated.UniqueName);
            return new MdxSet(left.Hierarchies.Concat(right.Hierarchies).ToList(),
                left.Tuples.SelectMany(l => right.Tuples.Select(r => l.Concat(r).ToArray())).ToList());
        }
    }
}
