/*
 * Replaces one member of a pivot header with a member or measure the user picks, and carries the
 * edited cell values over to the new member. Execute first checks the header's cells against
 * pending tuple updates and asks for confirmation before handing over to the base selection flow.
 * The MemberChoiceNextStep override then rebuilds the header's axis set with the chosen member
 * substituted and queries the new cells. It rejects the change when the cell count differs or a
 * resulting position already exists. Otherwise it queues delete clauses for the old cells and new
 * clauses that carry their values under the new member, and passes both to the skeleton manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class ReplaceMemberDataTransferDataCommand : SelectPositionsCommand
    {
        /// <summary>
        /// The header data argument is not kept; the base is set up with CopyStructure insert mode
        /// and a true flag.
        /// </summary>
        public ReplaceMemberDataTransferDataCommand(PivotEditorCntrl pivotEditor, MemberEventData headerData)
            : base(pivotEditor, InsertPositionsMode.CopyStructure, true)
        {
        }

        public override string Caption
        {
            get { return ControlLocalization.ContextMenuHeaderReplaceMemberDataTransferData; }
        }

        public override void Execute(object parameter)
        {
            MemberEventData data = (MemberEventData)parameter;
            var cells = GetCells(data).ToList();
            if (cells == null)
                throw new ArgumentException();
            // A cell whose tuple string already has an entry in the update source holds an
            // uncommitted edit, so the user is asked first. Only an explicit true answer
            // continues; a false or null answer drops the command.
            if (cells.Any(c => PivotEditor.UpdateSource.TupleUpdateEntry.ContainsKey(c.GetTupleString())))
            {
                this.PivotEditor.UIService.ShowQuestion(
                    ControlLocalization.ReplaceRowCommandHasChangesWarning, 
                    r =>
                        {
                            if (r == true)
                            {
                                base.Execute(parameter);
                            }
                        });
                // Returning here keeps the base flow from starting before the question is
                // answered, so it runs only from the callback.
                return;
            }
            base.Execute(parameter);
        }

        /// <summary>
        /// Override that receives the choice control, reads its single selected member or measure
        /// and builds the replacement query. If the control is neither kind, both selected values
        /// stay null.
        /// </summary>
        protected override void MemberChoiceNextStep(MemberEventData headerData, AgControlBase control)
        {
            var cells = GetCells(headerData).ToList();
            string uniqueNameSelectedElement = null;
            MemberData currentSelectedMember = null;
            var membersForPosition = control as MemberChoiceControl;
            if (membersForPosition != null)
            {
                var memberChoiceCtrl = membersForPosition;
                var selectedMember = memberChoiceCtrl.SelectedInfo.FirstOrDefault();
                if (selectedMember == null)
                    throw new InvalidOperationException();
                currentSelectedMember = selectedMember.Info;
                uniqueNameSelectedElement = selectedMember.UniqueName;
            }
            else
            {
                var measureChoiceCtrl = control as MeasureChoiceCtrl;
                if (measureChoiceCtrl != null)
                {
                    var measuresControl = measureChoiceCtrl;
                    var selectedMeasure = measuresControl.SelectedInfo;
                    if (selectedMeasure == null)
                        throw new InvalidOperationException();
                    // A measure is wrapped as MemberData in the [Measures] hierarchy, so
                    // ReplaceElement receives the same shape as for an ordinary member.
                    currentSelectedMember = new MemberData
                                               {
                                                   Caption = selectedMeasure.Caption,
                                                   Description = selectedMeasure.Description,
                                                   HierarchyUniqueName = "[Measures]",
                                                   UniqueName = selectedMeasure.UniqueName
                                               };
                    uniqueNameSelectedElement = selectedMeasure.UniqueName;
                }
            }
            var index = headerData.MemberDataPositionIndex;
            var positions = new List<string>();

            // Each position becomes an MDX tuple in which only the member at
            // MemberDataPositionIndex is swapped; the others keep their unique names through the
            // axis member lookup by Id. Example: position ([A].[x], [B].[y]) with index 1 and
            // selection [B].[z] gives ([A].[x], [B].[z]).
            foreach (var p in headerData.Positions)
            {
                var members = p.Members;
                var ms = 
                    members.Select((m, i) => i == index ? uniqueNameSelectedElement : headerData.Axis.Members[m.Id].UniqueName);
                string t = "(" + string.Join(", ", ms) + ")";
                positions.Add(t);
            }
            // The tuples are joined into a braced set, e.g. {([A].[x], [B].[z]), ([A].[w],
            // [B].[z])}.
            string set = "{" + string.Join(", ", positions) + "}";
            string setRows = this.PivotEditor.SetRows;
            string setColumns = this.PivotEditor.SetColumns;
            // Axis 0 is the column axis, so the new set replaces the columns and keeps the current
            // rows; any other axis number replaces the rows. The third-axis set is passed
            // unchanged.
            if (headerData.Axis.AxisNum == 0)
                setColumns = set;
            else
                setRows = set;
            var query = this.PivotEditor.CommandProvider.Select(
                this.PivotEditor.MdxGenerator.GetMdxForCells(setRows, setColumns, this.PivotEditor.Set3Axis));
            query.ContinueWith(result =>
            {
                if (result.Exception != null)
                {
                    this.PivotEditor.LogService.LogError(this, result.Exception);
                }
                else
                {
                    // The result is merged using its first two axes, and the axis matching the
                    // header's number is taken for the duplicate check below.
                    var cellSetData = this.PivotEditor.MergeCellSet(result.Result, result.Result.Axes.Take(2));
                    var list = cellSetData.Cells.ToList();
                    var axis = cellSetData.Axes[headerData.Axis.AxisNum];
                    // Old and new cells are paired by index further down, so a differing count
                    // aborts before anything is queued.
                    if (cells.Count != list.Count)
                    {
                        this.PivotEditor.UIService.ShowError(ControlLocalization.ReplaceRowCommandCanNotChange);
                        return;
                    }
                    // If any position of the new axis already exists on the header's axis, the
                    // replacement would duplicate a row or column, so the command stops with an
                    // error.
                    if (axis.Positions.Any(p => UpdateSkeletonManager.HasPosition(headerData.Axis, axis, p)))
                    {
                        this.PivotEditor.UIService.ShowError(ControlLocalization.ReplaceRowCommandRowAlreadyExists);
                        return;
                    }
    
                    // Construct update entries
                    var oldMember = headerData.Data.UniqueName;
                    var newMember = uniqueNameSelectedElement;
                    // Delete
                    List<UpdateClause> updateClauseDel =
                        UpdateClause.CreateDeleteClauses(cells).ToList();

                    // Pairing by index: old cell i is carried over only when new cell i can be
                    // updated and the old cell has a non-null value. Its tuple is rewritten from
                    // the old to the new member name, and its value is reused as both the text and
                    // the value.
                    var updateClauses = cells
                        .Where((c, i) => list[i].Value.Return(v => v.CanUpdate, false)) // Iif(CanUpdate(list(i).Value), c, Nothing)
                        .Where(c => c.Value.Return(v => (object)v.Value, null) != null)
                        .Select(
                            c => UpdateClause.Create(new UpdateClauseTuple(GetModifiedTuple(c, oldMember, newMember)), 
                                c.Value.Value.ToString(), c.Value.Value))
                        .ToList();
                    // Deletes are queued before the new values, and null clauses are skipped. The
                    // skeleton manager receives the same deletes and new values together with the
                    // chosen member.
                    UpdateSource.AddUpdateClausesBetweenCommit(updateClauseDel.SkipNull());
                    UpdateSource.AddUpdateClausesBetweenCommit(updateClauses.SkipNull());
                    this.UpdateSkeletonManager.ReplaceElement(headerData, currentSelectedMember,
                                                              updateClauseDel.Concat(updateClauses).ToList());
                }
            });
        }

        /// <summary>
        /// Copies the cell's tuple dictionary and replaces every occurrence of the old unique name
        /// inside each value with the new one; keys stay as they are. Example: value [B].[y], with
        /// old [B].[y] and new [B].[z], becomes [B].[z].
        /// </summary>
        private IDictionary<string, string> GetModifiedTuple(ICellData cellData, string oldMember, string newMember)
        {
            var tupleDictionary = cellData.GetTupleDictionary();
            var dictionary = new Dictionary<string, string>();
            foreach (var keyValuePair in tupleDictionary)
            {
                dictionary[keyValuePair.Key] = keyValuePair.Value.Replace(oldMember, newMember);
            }
            return dictionary;
        }

        /// <summary>
        /// Restricts the picker to a single member, since only the first selected entry is read.
        /// </summary>
        protected override MemberChoiceControl CreateMemberChoiceControl(MemberEventData headerData)
        {
            var memberChoiceCtrl = base.CreateMemberChoiceControl(headerData);
            memberChoiceCtrl.MultiSelect = false;
            return memberChoiceCtrl;
        }

        /// <summary>
        /// The same single-selection restriction applies to the measure picker.
        /// </summary>
        protected override MeasureChoiceCtrl CreateMeasureChoiceControl(MemberEventData headerData)
        {
            var memberChoiceCtrl = base.CreateMeasureChoiceControl(headerData);
            memberChoiceCtrl.IsMultiSelect = false;
            return memberChoiceCtrl;
        }

        /// <summary>
        /// Selects the header's cells: those whose coordinate on the header's own axis (Axis0 for
        /// columns, Axis1 for rows) lies in the inclusive range IndexInAxisFirstPosition to
        /// IndexInAxisLastPosition. Example: a header spanning 2..3 selects cells at coordinates 2
        /// and 3. Any other location returns null.
        /// </summary>
        private IEnumerable<CellData> GetCells(MemberEventData headerData)
        {
            List<CellData> result = null;
            if (headerData.Location == AxesLocation.Columns)
            {
                result =
                    headerData.Cells.Where(
                        p => p.Axis0_Coord <= headerData.IndexInAxisLastPosition && p.Axis0_Coord >= headerData.IndexInAxisFirstPosition)
                                    .ToList();
            }
            else if (headerData.Location == AxesLocation.Rows)
            {
                result =
                    headerData.Cells.Where(
                        p => p.Axis1_Coord <= headerData.IndexInAxisLastPosition && p.Axis1_Coord >= headerData.IndexInAxisFirstPosition)
                                    .ToList();
            }
            return result;
        }
    }
}
