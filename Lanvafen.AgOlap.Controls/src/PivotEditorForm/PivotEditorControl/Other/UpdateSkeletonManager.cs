/*
 * Edits the position skeleton of a pivot axis. It adds positions built from an MDX set, from
 * measures or from a calculated member, swaps one member across a group of positions, and removes
 * positions. Positions point to members by int id in the axis's Members dictionary. Every add path
 * first matches each incoming member to an existing id by unique name, or registers it under a
 * fresh GetNewId id, and only then inserts the position copies. Query-driven paths run in two
 * steps: Select through the session command provider, then a continuation that changes the axis
 * and calls the update callback. Write-back paths send update clauses first and go on only if that
 * task ran to completion.
 */
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Utils;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Ext;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using System.Text;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Mdx.Compiler;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.AgOlap.Controls.General;
using System;
using System.Threading.Tasks;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    /// <summary>
    /// Holds no state of its own beyond construction. Every public call works directly on the
    /// AxisData and position objects passed in, so the caller's grid model is changed in place.
    /// </summary>
    internal class UpdateSkeletonManager
    {
        #region fields

        /// <summary>
        /// Used only to report how many positions were dropped as duplicates. When null is passed
        /// to the constructor, it falls back to DummyUIService.Instance.
        /// </summary>
        readonly IUIService _iuService;
        private readonly SessionCommandProvider _mdxCommandProvider;
        private readonly MdxGenerator _mdxGenerator;
        /// <summary>
        /// Gives, per hierarchy unique name, a SetTemplate that GetMdx puts in place of
        /// CurrentMember for hierarchies right of the one being extended. At most one entry per
        /// hierarchy is allowed, because lookups use SingleOrDefault.
        /// </summary>
        private readonly List<SetToHierarchyForQueryDesign> _setToHierarchyCollection;
        /// <summary>
        /// Gives, per hierarchy, a Set used by the set-driven AddElements to narrow the query in
        /// NewRows mode. Only the first matching entry is used.
        /// </summary>
        private readonly List<SetToHierarchyForSubCubeDesign> _setToHierarchyForSubCube;
        /// <summary>
        /// Maps a hierarchy unique name to a default member expression. GetMdx uses it when the
        /// clicked position has no member for that hierarchy.
        /// </summary>
        private readonly Dictionary<string, string> _hieararchyDefaultMembers; 
        private readonly string _cubeName;
        /// <summary>
        /// Callback that refreshes the grid after an edit. Most public entry points throw if it is
        /// null, and each successful edit calls it exactly once.
        /// </summary>
        private readonly Action _updateAction;
        #endregion

        #region ctors

        /// <summary>
        /// A null command provider is accepted here. Only the query-based AddElements overloads
        /// check it, throwing InvalidOperationException before any work.
        /// </summary>
        public UpdateSkeletonManager(MdxGenerator mdxGenerator, Action updateAction,
                                     SessionCommandProvider mdxCommandProvider,
                                     List<SetToHierarchyForQueryDesign> setToHierarchyCollection,
                                     List<SetToHierarchyForSubCubeDesign> setToHierarchyForSubCube, 
                                     List<HieararchyDefaultMember> hieararchyDefaultMembers,
                                     string cubeName, 
                                     IUIService iuService)
        {
            _mdxGenerator = mdxGenerator;
            _updateAction = updateAction;
            _mdxCommandProvider = mdxCommandProvider;
            _setToHierarchyCollection = setToHierarchyCollection;
            _setToHierarchyForSubCube = setToHierarchyForSubCube;
            _hieararchyDefaultMembers = new Dictionary<string, string>();
            _hieararchyDefaultMembers = new Dictionary<string, string>();
            // When several entries name the same hierarchy, the last one overwrites the earlier
            // ones. A null list leaves the map empty, so GetMdx falls back to
            // "<hierarchy>.DefaultMember".
            if (hieararchyDefaultMembers != null)
            {
                foreach (var item in hieararchyDefaultMembers)
                {
                    _hieararchyDefaultMembers[item.Hierarchy] = item.DefaultMember;
                }
            }
            _cubeName = cubeName;
            _iuService = iuService ?? DummyUIService.Instance;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Adds, for each member of set, rows that keep the clicked position's members in the other
        /// hierarchies. The first query collects the set's members. GetMdx wraps them into a
        /// GENERATE expression. The second query returns the resulting tuples on axis 1, and
        /// AddNewRows merges them into axisData at indexPositionForInsert.
        /// </summary>
        public void AddElements(HierarchyDescription currentHierarchy,AxisData axisData, string set, string subCube = null,PositionData positionData = null, int indexPositionForInsert = 0)
        {
            if (_mdxCommandProvider == null)
            {
                throw new InvalidOperationException("DataService");
            }
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }

            // Only the members of axis 0 of this result are used, as the values that fill
            // currentHierarchy's column in GetMdx.
            string query = _mdxGenerator.GetMdxAbstractAxisWithSubset1K(set, subCube);
            var task = _mdxCommandProvider.Select(query);
            task.ContinueWith((result) =>
                                   {
                                       //получаем массив уникальных элементов первого измерения для добавленного множества
                                       List<MemberData> allMembers =
                                           result.Result.Axes[0].Members.Values.ToList();
                                       var currentMembers = new Dictionary<string, MemberData>();
                                       MemberData memberUniq; 
                                       // Without positionData, currentMembers stays empty and
                                       // every other hierarchy falls back to its configured or
                                       // .DefaultMember expression. If two members of the position
                                       // share a hierarchy, the later one wins.
                                       if (positionData != null)
                                       {
                                           foreach (var currentMemberId in positionData.Members)
                                           {
                                               memberUniq = axisData.Members[currentMemberId.Id];
                                               currentMembers[memberUniq.HierarchyUniqueName] = memberUniq;
                                           }
                                           
                                       }
                                       //получаем результирующее mdx выражение для добавления новых осей
                                        string newOnAxisExpression = GetMdx(allMembers, axisData.Hierarchies, currentMembers, currentHierarchy);

                                       // The design query puts the generated tuples on rows, which
                                       // is why the continuation below reads Axes[1].
                                       string newMdx = _mdxGenerator.GetMdxDesignRows(newOnAxisExpression);
                                       //запрашиваем данные, получив их, добавляем их в существующие позиции
                                       var taskCorrespondence = _mdxCommandProvider.Select(newMdx);
                                       taskCorrespondence.ContinueWith((res) =>
                                                                           {
                                                                               AxisData newAxis = res.Result.Axes[1];
                                                                               // The result carries its own member ids. AddNewRows
                                                                               // remaps them onto axisData's ids before inserting,
                                                                               // so positions from both queries can share one
                                                                               // Members dictionary.
                                                                               AddNewRows(newAxis.Members, newAxis.Positions,
                                                                                          axisData,
                                                                                          indexPositionForInsert);
                                                                               _updateAction();
                                                                           });
                                   });
        }
        /// <summary>
        /// Runs a caller-supplied query and appends every position of its axis 0 to the end of
        /// axisData, skipping positions whose member names already exist there, then refreshes.
        /// </summary>
        public void AddRows(AxisData axisData, string query)
        {
            var task = _mdxCommandProvider.Select(query);
            task.ContinueWith((res) =>
                                  {
                                      AxisData newAxis = res.Result.Axes[0];
                                      AddNewRows(newAxis.Members, newAxis.Positions,
                                                 axisData, axisData.Positions.Count);
                                      _updateAction();
                                  });

        }

        /// <summary>
        /// Builds a comparison key for a position by joining its members' unique names with no
        /// separator. For example, ids 3 and 5 mapped to [A].[x] and [B].[y] give "[A].[x][B].[y]".
        /// An id missing from the dictionary contributes "Undefined". The key depends only on
        /// names, so it can compare positions from axes with different id numbering.
        /// </summary>
        public static string GetPositionDataUniqName(Dictionary<int, MemberData> _membersDict, PositionData positionData)
        {
            return string.Join("", positionData.Members
                .Select(mid =>  _membersDict.GetValueOrDefault(mid.Id, null))
                .Select(m => m.Return(m1 => m1.UniqueName, "Undefined")).ToList());
        }

        /// <summary>
        /// Merges a query result into currentAxis. First it builds changedId, mapping result ids to
        /// axis ids. For example, result id 2 named X, already on the axis as id 7, maps 2→7.
        /// Result id 4 with a new name, whose id 4 is already taken, gets a fresh id such as 9 and
        /// maps 4→9. Then it filters out positions that already exist, rewrites ids in the kept
        /// positions, and inserts them.
        /// </summary>
        private void AddNewRows(
            Dictionary<int, MemberData> newMembers,
            List<PositionData> newPositions,
            AxisData currentAxis, int indexPositionForInsert)
        {
            var changedId = new Dictionary<int, int>();
            foreach (var memberData in newMembers)
            {
                var correnspondenceMamber = currentAxis.Members
                    .Where(p => p.Value.UniqueName == memberData.Value.UniqueName).Select(p=>p.Key).ToArray();
                int oldId = memberData.Key;
                if (correnspondenceMamber.Any())
                {
                    // Single throws if the axis holds more than one member with this unique name,
                    // so names must be unique within currentAxis.Members.
                    int neId = correnspondenceMamber.Single();
                    changedId.Add(oldId, neId);
                }
                else
                {
                    // A new member keeps its result id when that id is free on the axis, so no
                    // mapping entry is needed for it.
                    int newId = oldId;
                    if (currentAxis.Members.ContainsKey(oldId))
                    {
                        newId = currentAxis.Members.GetNewId();
                        changedId.Add(oldId, newId);
                    }
                    
                    currentAxis.Members.Add(newId, memberData.Value);
                }
                
            }

            // Keys are built before ids are rewritten. New positions must still be resolved
            // through newMembers with their original ids, and existing ones through the axis
            // dictionary.
            var existPositionString = new HashSet<string>(currentAxis.Positions.Select(p => GetPositionDataUniqName(currentAxis.Members, p)));
            var needAddPositions = new List<PositionData>();
            foreach(var newPos in newPositions)
            {
                var newPosString = GetPositionDataUniqName(newMembers, newPos);
                if (!existPositionString.Contains(newPosString))
                {
                    needAddPositions.Add(newPos);
                    // The key is added as soon as a position is kept, which also drops repeats
                    // within newPositions itself.
                    existPositionString.Add(newPosString);
                }
            }
            foreach (var position in needAddPositions)
            {
                foreach (var positionMemberData in position.Members)
                {
                    if (changedId.ContainsKey(positionMemberData.Id))
                    {
                        // The PositionMemberData objects of the result positions are changed in
                        // place, and those same objects become part of the axis.
                        positionMemberData.Id = changedId[positionMemberData.Id];
                    }
                }
            }
            // indexPositionForInsert must lie between 0 and the current position count, or
            // InsertRange throws.
            currentAxis.Positions.InsertRange(indexPositionForInsert, needAddPositions);
        }

        /// <summary>
        /// Builds nested GENERATE calls, one level per hierarchy. Example with hierarchies A, B, C
        /// and current B with members m1 and m2: the seed is {(a,m1,c),(a,m2,c)}, where a and c
        /// come from the clicked position, the default map or .DefaultMember. Levels 0 and 1 wrap
        /// it with {(A.CurrentMember,B.CurrentMember,C.CurrentMember)}. Level 2 puts C's
        /// SetTemplate, if any, in C's slot. The result is null when hierarchies is empty.
        /// </summary>
        private string GetMdx(List<MemberData> members, 
                              List<HierarchyDescription> hierarchies, 
                              Dictionary<string, MemberData> hierarchyMembers,
                              HierarchyDescription currentHierarchy)
        {
            string mdx = null;

            int index = 0;

            // If currentHierarchy is not in the list this is -1. Then no tuple slot takes
            // member.UniqueName, and members only decide how many tuples the seed has.
            int currentHierarchyIndex = hierarchies.IndexOf(currentHierarchy);

            foreach (var hierarchyDescription in hierarchies)
            {
                string firstPart = string.Empty;
                // Only the first pass builds the seed tuple set. Each later pass uses the previous
                // GENERATE expression as its source, so the number of nesting levels equals the
                // hierarchy count.
                if (string.IsNullOrEmpty(mdx))
                {
                    firstPart += "{";
                    foreach (var member in members)
                    {
                        firstPart += "(";
                        for (int i = 0; i < hierarchies.Count; i++)
                        {
                            string currentHierarchyName = hierarchies[i].UniqueName;
                            // Fallback order for a hierarchy other than the current one: the
                            // clicked position's member, then the configured default member, then
                            // the hierarchy's own DefaultMember expression.
                            firstPart += (i != currentHierarchyIndex) ?
                                hierarchyMembers.GetValueOrDefault(currentHierarchyName, null).Return(m => m.UniqueName, null) ?? _hieararchyDefaultMembers.GetValueOrDefault(currentHierarchyName, null) ?? currentHierarchyName + ".DefaultMember" : member.UniqueName;

                            if (i + 1 != hierarchies.Count)
                            {
                                firstPart += ",";
                            }
                        }
                        firstPart += ")";
                        if (members.Last() != member)
                        {
                            firstPart += ",";
                        }
                    }
                    firstPart += "}";
                }
                else
                {
                    firstPart = mdx;
                }

                string secondPart = " {(";
                foreach (var hierarchy in hierarchies)
                {
                    // Only the hierarchy at the pass's own index, and only when it lies right of
                    // the current hierarchy, takes its template. On every other pass the slot
                    // stays CurrentMember.
                    if (index == hierarchies.IndexOf(hierarchy) && index != 0 && index > currentHierarchyIndex)
                    {
                        string oneLeveler = _setToHierarchyCollection.Where(h => h.Hierarchy == hierarchy.UniqueName)
                            .Select(p=>p.SetTemplate).SingleOrDefault();
                        if (!string.IsNullOrEmpty(oneLeveler))
                        {
                            secondPart += oneLeveler;
                        }
                        else
                        {
                            secondPart += hierarchy.UniqueName + ".CurrentMember";
                        }
                    }
                    else
                    {
                        secondPart += hierarchy.UniqueName + ".CurrentMember";
                    }
                    
                    if (hierarchies.Last() != hierarchy)
                    {
                        secondPart += ",";
                    }
                }
                secondPart += ")} ";
                // The ALL flag keeps duplicate tuples that GENERATE would otherwise remove.
                string finalMdx = string.Format("GENERATE ({0},{1},ALL)", firstPart, secondPart);
                mdx = finalMdx;
                index++;
            }
            return mdx;
        }
        

        /// <summary>
        /// Wraps measures as members of the [Measures] hierarchy so they can go through the same
        /// insertion path as ordinary members.
        /// </summary>
        private static List<MemberData> ToMemberDataList(IEnumerable<MeasureInfo> measures)
        {
            return measures.Select(measure=>  new MemberData(){
                        Caption = measure.Caption,
                        Description = measure.Description,
                        HierarchyUniqueName = "[Measures]",
                        UniqueName = measure.UniqueName
                    }).ToList();
        }

        /// <summary>
        /// Inserts one position per measure for each position of the clicked header. Each copy has
        /// the measure in the clicked column, and all copies go after the header's last position.
        /// </summary>
        public void AddElements(MemberEventData activeHeader, IEnumerable<MeasureInfo> measures)
        {
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }
            AddElements(activeHeader.Axis, activeHeader.Positions, ToMemberDataList(measures), activeHeader.MemberDataPositionIndex);
            _updateAction();
        }

        public void AddElements(HierarchyHeaderEventArgs activeHeader, IEnumerable<MeasureInfo> measures)
        {
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }

            // From the header there is no clicked member: each run of positions with the same members
            // left of the measures (one outer header cell) takes the measures after the positions of
            // its first measure, as a click on that measure's cell would insert them.
            AxisData axis = activeHeader.AxisData;
            // The header's hierarchy must be on the axis. Its index is the column that receives
            // the measures and the width of the prefix that defines a run.
            int hierarchyIndex = axis.Hierarchies.IndexOf(activeHeader.Hierarchy);
            var measureMembers = ToMemberDataList(measures);
            var runs = new List<List<PositionData>>();
            foreach (var position in axis.Positions)
            {
                var run = runs.LastOrDefault();
                // Runs are contiguous. Positions A1,A2,B1,A3 with prefixes A,A,B,A form three
                // runs, so a prefix that comes back after a different one starts a new run.
                if (run == null || !run[0].Members.Take(hierarchyIndex).Select(m => m.Id)
                        .SequenceEqual(position.Members.Take(hierarchyIndex).Select(m => m.Id)))
                {
                    runs.Add(run = new List<PositionData>());
                }
                run.Add(position);
            }
            foreach (var run in runs)
            {
                int firstMeasureId = run[0].Members[hierarchyIndex].Id;
                // Runs are fully built before any insertion. The private AddElements looks up the
                // insert index again with IndexOf on every call, so earlier insertions do not
                // shift later runs to the wrong place.
                AddElements(axis, run.Where(p => p.Members[hierarchyIndex].Id == firstMeasureId).ToList(),
                            measureMembers, hierarchyIndex);
            }
            _updateAction();
        }

        /// <summary>
        /// Same insertion as for measures, but with one calculated member in the clicked column of
        /// every header position.
        /// </summary>
        public void AddElements(MemberEventData activeHeader, MemberData calculateMemberData)
        {
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }
            AddElements(activeHeader.Axis, activeHeader.Positions,
                            new List<MemberData> { calculateMemberData }, activeHeader.MemberDataPositionIndex);
            _updateAction();
        }

        /// <summary>
        /// Inserts the members of selectedSet in the clicked column next to the header's positions.
        /// In NewRows mode it may first narrow the query with the subcube set configured for the
        /// next hierarchy to the right.
        /// </summary>
        public void AddElements(MemberEventData activeHeader, InsertPositionsMode positionMode, string selectedSet, string subCube)
        {
   
            if (_mdxCommandProvider == null)
            {
                throw new InvalidOperationException("DataService");
            }
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }
            //получаем Mdx для добавленного множества
            
            string query = _mdxGenerator.GetMdxAbstractAxisWithSubset1K(selectedSet, subCube);

            int index = activeHeader.MemberDataPositionIndex;
            var positionData = activeHeader.CurrentPosition;
            // Narrowing applies only when a column exists to the right of the clicked one.
            if ((index < positionData.Members.Count - 1) && (positionMode == InsertPositionsMode.NewRows))
            {
                var currentHierarchyName = activeHeader.CurrentHierarchy.UniqueName;
                // The next hierarchy is found from the member stored right of the clicked one in
                // the current position, not from the axis hierarchy list.
                string nextHierarchyName = activeHeader.Axis.Members[positionData.Members[index + 1].Id].HierarchyUniqueName;
                var h = _setToHierarchyForSubCube.FirstOrDefault((s) => s.Hierarchy == nextHierarchyName);
                if (h != null && !string.IsNullOrEmpty(h.Set))
                {
                    // ReSharper disable once UseStringInterpolation
                    string tmp = string.Format("SELECT {{GENERATE({0}, {1}.Members * {2})}} ON 0 FROM {3}",
                        // ReSharper disable once RedundantStringFormatCall
                        new object[] { selectedSet, currentHierarchyName, h.Set, OlapHelper.ConvertToQueryStyle(_cubeName) });
                    var o = MdxDomProvider.CreateProvider();
                    // ReSharper disable once PossiblyMistakenUseOfParamsMethod
                    var dom = (MdxSelectStatement)o.ParseMdx(tmp);
                    var dom2 = (MdxSelectStatement)o.ParseMdx(query);
                    MdxGenerator.InjectSubCube(dom2, dom);
                    var sb = new StringBuilder();
                    o.GenerateMdxFromDom(dom2, sb, new MdxGeneratorOptions());
                    query = sb.ToString();
                }
            }

            var task = _mdxCommandProvider.Select(query);
            // With OnlyOnRanToCompletion, a failed or cancelled select leaves the axis untouched
            // and skips the refresh.
            task.ContinueWith((result) =>
                                   {
                                       //получаем массив уникальных элементов первого измерения для добавленного множества
                                       List<MemberData> members =
                                           result.Result.Axes[0].Members.Values.ToList();
                                       AddElements(activeHeader.Axis, activeHeader.Positions, members,
                                                   activeHeader.MemberDataPositionIndex);
                                       _updateAction();
                                   }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Removes positions from the axis. When there are update clauses, the write-back must
        /// finish successfully first, otherwise nothing is removed.
        /// </summary>
        public void RemovePositionsWithData(AxisData axis,List<PositionData>  positions, List<UpdateClause> updateClauses)
        {
            if (updateClauses.Any())
            {
                SendUpdateScript(updateClauses.ToArray(), (()=>RemovePositions(axis, positions)));
            }
            else
            {
                RemovePositions(axis, positions);
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching entry per position and ignores positions not
        /// found on the axis.
        /// </summary>
        private void RemovePositions(AxisData axis, List<PositionData> positions)
        {
            if (_updateAction == null)
            {
                throw new NullReferenceException("_updateAction");
            }
            positions.ForEach(pos => axis.Positions.Remove(pos));

            _updateAction();
        }

        /// <summary>
        /// nextAction runs only when the update task ran to completion. It is skipped on fault or
        /// cancellation.
        /// </summary>
        private void SendUpdateScript(IEnumerable<UpdateClause> updateClauses, Action nextAction)
        {
            var task = _mdxCommandProvider.Update(updateClauses);
            task.ContinueWith(p => nextAction(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Заменяет все позиции, соответствующие текущему члену, на переданный, на той же оси, и с тем же индексом.
        /// </summary>
        /// <param name="headerData"> Данные активной позиции сетки.</param>
        /// <param name="currentSelectedMember">Новый элемент, на который нужно заменить все позиции, соответствующие текущему члену.</param>
        /// <param name="updateClauses"></param>
        public void ReplaceElement(MemberEventData headerData, MemberData currentSelectedMember, List<UpdateClause> updateClauses)
        {

            AxisData axis = headerData.Axis;
            // The match is by unique name only, ignoring hierarchy. When several ids share the
            // name, the first one found is reused.
            var tmp = axis.Members.Where(p => p.Value.UniqueName == currentSelectedMember.UniqueName).Select(p => p.Key).ToArray();
            int newId;
            if (tmp.Any())
            {
                newId = tmp.FirstOrDefault();
            }
            else
            {
                newId = axis.Members.GetNewId();
                axis.Members.Add(newId, currentSelectedMember);
            }
            foreach (var positionData in headerData.Positions)
            {
                // Every header position now points to the new id in the clicked column. The old
                // member stays in axis.Members, so other positions that use it are unaffected.
                positionData.Members[headerData.MemberDataPositionIndex].Id = newId;
            }
            // The ids are already changed before the update is sent. The refresh then waits for
            // the write-back to complete successfully.
            if (updateClauses.Any())
            {
                SendUpdateScript(updateClauses.ToArray(), () => _updateAction());
            }
            else
            {
                _updateAction();
            }
        } 
        #endregion

        #region private methods
        /// <summary>
        /// Copies the given positions once per member and inserts the copies right after the last
        /// given position. Example: positions at indexes 4 and 5 with members m1 and m2 give four
        /// copies at 6–9, in the order m1/p4, m1/p5, m2/p4, m2/p5. positions must be non-empty for
        /// Last to succeed.
        /// </summary>
        private void AddElements(AxisData axis, List<PositionData> positions,
            List<MemberData> members, int indexPositionMemberData)
        {
            //находим индекс самой правой позиции на Axis
            int index = axis.Positions.IndexOf(positions.Last());

            //получений позиции, с уже заменёнными уникальными номерами элементов на нужные
            var temp = GetInsertedIntoPosition(axis, members, positions,
                                               indexPositionMemberData);
            // Copies whose id sequence already exists on the axis are dropped, and the count is
            // reported to the user instead of being inserted.
            int countDuplicates = RemoveDuplicates(temp, axis.Positions);
            if(countDuplicates > 0){
                _iuService.ShowInformation(string.Format(ControlLocalization.UpdateSceletonNotInsetedPositions,countDuplicates));
            }
            axis.Positions.InsertRange(index + 1, temp);
        }

        /// <summary>
        /// Compares every existing position with every inserted one by their id arrays and removes
        /// inserted positions that match, returning the count found. Duplicates among the inserted
        /// positions themselves are not compared.
        /// </summary>
        private int RemoveDuplicates(List<PositionData> insertedPos, IEnumerable<PositionData> existingPos)
        {
            var insertedPosId = new Dictionary<PositionData, int[]>(); 
            foreach (var item in insertedPos)
            {
                insertedPosId[item] = GetIdArrayForPosition(item);
            }

            // Because of the cross join, all positions compared here must have the same member
            // count, or AreEqualArray throws.
            var duplicateInsertedPos = existingPos
                .Select(itemExisting => GetIdArrayForPosition(itemExisting))
                .SelectMany(arrayIdItemExisting => insertedPosId, (arrayIdItemExisting, itemInsertedPos) => new { arrayIdItemExisting, itemInsertedPos })
                .Select(a=> new {a, a.itemInsertedPos.Key})
                .Select(a => new { a, value = a.a.itemInsertedPos.Value })
                .Where(a => AreEqualArray(a.value, a.a.a.arrayIdItemExisting))
                .Select(a => a.a.Key)
                .ToList();
            duplicateInsertedPos.ForEach(p => insertedPos.Remove(p));
            return duplicateInsertedPos.Count;
        }

        /// <summary>
        /// Returns the member ids in column order, the form RemoveDuplicates compares.
        /// </summary>
        private int[] GetIdArrayForPosition(PositionData position)
        {
            int[] idArray = new int[position.Members.Count];
            for (int i = 0; i < idArray.Count(); i++)
            {
                PositionMemberData itemPositionMemberData = position.Members[i];
                idArray[i] = itemPositionMemberData.Id;
            }
            return idArray;
        }

        /// <summary>
        /// Compares element by element. Arrays of different length are treated as a broken
        /// invariant and throw, rather than returning false.
        /// </summary>
        private bool AreEqualArray(int[] a, int[] b)
        {
            if (a.Count() != b.Count())
                throw new ArgumentException("Length of the array should be the same.");

            for (int i = 0; i < a.Count(); i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds new PositionMemberData objects for each copy, keeping Id and DrilledDown, so the
        /// source positions are never changed. Only column index gets the member's axis id.
        /// </summary>
        private List<PositionData> GetInsertedIntoPosition(
            AxisData axis,
            ICollection<MemberData> members, List<PositionData> positions, int index)
        {
            var temp = new List<PositionData>();

            var correspondenceMemberDataAndId = GetCorrespondenceMemberDataInsertIndex(axis, members);
                        
            foreach (var member in members)
            {
                foreach (PositionData position in positions)
                {
                    var positionData = new PositionData();
                    var i = 0;
                    foreach (PositionMemberData positionMemberData in position.Members)
                    {
                        var memberInfo =
                            new PositionMemberData
                                {
                                    Id = positionMemberData.Id,
                                    DrilledDown = positionMemberData.DrilledDown
                                };
                        if (i == index)
                        {
                            memberInfo.Id = correspondenceMemberDataAndId[member];
                        }
                        positionData.Members.Add(memberInfo);
                        i++;
                    }
                    temp.Add(positionData);
                }
            }
            return temp;
        }

        /// <summary>
        /// Matches members by both unique name and hierarchy name. Unmatched members are added to
        /// axis.Members right away, so they stay registered even if every copy is later dropped as
        /// a duplicate. A repeated entry in members makes res.Add throw.
        /// </summary>
        private Dictionary<MemberData, int> GetCorrespondenceMemberDataInsertIndex(AxisData axis, IEnumerable<MemberData> members)
        {
            var res = new Dictionary<MemberData, int>();
            foreach (var t in members)
            {
                var member = t;
                List<KeyValuePair<int, MemberData>> check =
                    axis.Members.Where(p => p.Value.UniqueName == member.UniqueName && p.Value.HierarchyUniqueName == member.HierarchyUniqueName).ToList();
                bool containsMember = check.Any();

                if (containsMember)
                {
                    int memberId = check.Select(p => p.Key).FirstOrDefault();
                    res.Add(t, memberId);
                }
                else
                {
                    int newId = axis.Members.GetNewId();
                    axis.Members.Add(newId, t);
                    res.Add(t, newId);
                }
            }
            return res;
        }

        /// <summary>
        /// Splits the axis into contiguous blocks that share their first posIndex member ids and
        /// takes the last position of each block. For each block it copies the given positions with
        /// their first posIndex columns set to that block's prefix. The result is keyed by the
        /// index just after the block's last position, where the copies would be inserted.
        /// </summary>
        private Dictionary<int, List<PositionData>> GetSimilarOfTheParent(AxisData axis, List<PositionData>
                                                                                              position, int posIndex)
        {
            var result = new Dictionary<int, List<PositionData>>();
            var bigPosition = new List<PositionData>();
            var last = new int[posIndex];

            bool flag = false;
            PositionData insertPosition = null;
            foreach (PositionData positionData in axis.Positions)
            {
                //Запоминаем id членов для проверки вхождения в bigPosition
                var curr = new int[posIndex];
                var split = false;
                for (var i = 0; i < posIndex; i++)
                {
                    curr[i] = positionData.Members[i].Id;
                }
                // The first position seeds last, so it never causes a split and the first block is
                // not closed with a null entry.
                if (!flag)
                {
                    last = curr;
                    flag = true;
                }
                for (var i = 0; i < posIndex; i++)
                {
                    if (curr[i] != last[i])
                    {
                        split = true;
                        last = curr;
                        break;
                    }
                }
                if (split)
                {
                    // A split closes the previous block, and insertPosition still holds that
                    // block's last position at this point.
                    bigPosition.Add(insertPosition);
                }
                insertPosition = positionData;
            }
            // The final block is closed after the loop, since no later split marks its end.
            bigPosition.Add(insertPosition);
            foreach(var upPosition  in bigPosition)
            {
                var tindex = axis.Positions.IndexOf(upPosition) + 1;
                var p = new List<PositionData>();
                foreach (PositionData positionData in position)
                {
                    var tposition = new PositionData();
                    var col = 0;
                    foreach (PositionMemberData positionMemberData in positionData.Members)
                    {
                        var memberInfo =
                            new PositionMemberData { Id = positionMemberData.Id, DrilledDown = positionMemberData.DrilledDown };
                        if (col < posIndex)
                        {
                            memberInfo.Id = upPosition.Members[col].Id;
                        }
                        tposition.Members.Add(memberInfo);
                        col++;
                    }
                    p.Add(tposition);
                }
                result.Add(tindex, p);
            }
            
            return result;
        }

        /// <summary>
        /// Compares by joined member names rather than ids, because the two axes may number the
        /// same member differently.
        /// </summary>
        internal bool HasPosition(AxisData targetAxis, AxisData sourceAxis, PositionData positionData)
        {
            var positionHash = GetPositionDataUniqName(sourceAxis.Members, positionData);
            return targetAxis.Positions.Any(p => positionHash == GetPositionDataUniqName(targetAxis.Members, p));
        }
        #endregion
    }
}
