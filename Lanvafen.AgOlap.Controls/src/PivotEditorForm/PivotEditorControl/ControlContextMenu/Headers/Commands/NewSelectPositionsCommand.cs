/*
 * Context-menu command that lets the user pick sets for each row hierarchy in a dialog and appends
 * the resulting tuples to the row axis. The constructor maps hierarchies to sub-cube set templates
 * taken from the editor. When the user confirms, ProcessSelectedSets builds nested MDX Generate
 * calls over the chosen sets and wraps them in a query over those sets from the cube or sub-cube.
 * It then passes that query with the row axis data to the editor's update manager.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
// ReSharper disable RedundantUsingDirective
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
// ReSharper restore RedundantUsingDirective
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Controls;
    using Lanvafen.AgOlap.Utils;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Mdx.Builders.MdxSyntaxBuilder.Expressions;

    using garsaNex.Core.Extensions;
    using garsaNex.Core.Monads;
    using garsaNex.UI;

    internal class NewSelectPositionsCommand : MenuItemBaseCommand
    {
        private readonly Dictionary<string, string> _hierarchy2SetTemplate;
        private readonly PivotEditorCntrl _pivotEditor;

        public NewSelectPositionsCommand(PivotEditorCntrl pivotEditor)
        {
            _pivotEditor = pivotEditor;
            _hierarchy2SetTemplate = new Dictionary<string, string>();
            // Hierarchies with a null name are skipped, and a hierarchy listed twice keeps the
            // later set.
            if (_pivotEditor.SetToHierarchyForSubCube != null)
            {
                foreach (var setToHierarchyForSubCubeDesign in _pivotEditor.SetToHierarchyForSubCube)
                {
                    if (setToHierarchyForSubCubeDesign.Hierarchy != null)
                    {
                        _hierarchy2SetTemplate[setToHierarchyForSubCubeDesign.Hierarchy] = setToHierarchyForSubCubeDesign.Set;
                    }
                }
            }
        }

        public override string Caption
        {
            get { return "Add Members (New)"; }
        }

        public override void Execute(object parameter)
        {
            var definition = _pivotEditor._pivotTable.RowAxisData;
            // Without row axis data there is nothing to extend, and the dialog height also depends
            // on its hierarchy count.
            if (definition == null) return;
            var tupleSelector = new PivotEditorTupleSelector();
            tupleSelector.InitializeSelector(_pivotEditor);
            // Height grows by 59 per row hierarchy: with 2 hierarchies it is 123 + 118 = 241.
            var window = new FloatingWindow
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
                Buttons = Lanvafen.AgOlap.Controls.Buttons.CommonWindowButtons.OkCancelButtons,
                Width = 300,
                Height = 123 + (59 * _pivotEditor._pivotTable.RowAxisData.Hierarchies.Count),
                Title = ControlLocalization.PivotEditor_AddRowsDialog,
                Content = tupleSelector
            };

            window.ShowDialog(r =>
            {
                // r is a nullable bool, so only an explicit true processes the selection; false or
                // null do nothing.
                if (r == true)
                {
                    ProcessSelectedSets(tupleSelector.SelectedData);
                }
            });
        }
        private object GenerateRowsMdx(SelectedData selectedData)
        {
            var stringBuilder = new StringBuilder();
            Generate(stringBuilder, selectedData, 0);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds the nesting from the outside in: level i wraps level i + 1, and the innermost
        /// level iterates the first set. With sets S0 and S1 on hierarchies H0 and H1 and no
        /// templates, the result is Generate(Generate(S0,H0.CurrentMember, All),
        /// {(H0.CurrentMember,S1)}, All). At least one selected set is required, because the
        /// innermost level reads SelectedSets[0].
        /// </summary>
        private void Generate(StringBuilder stringBuilder, SelectedData selectedData, int i)
        {
            var count = selectedData.SelectedSets.Count;
            stringBuilder.Append("Generate(");
            if (i < (selectedData.SelectedSets.Count) - 1)
            {
                Generate(stringBuilder, selectedData, i + 1);
                stringBuilder.Append(", {(");
                // Level i pairs the current members of the first count - i - 1 hierarchies with
                // set count - i - 1; for i = 0 with three sets, that is H0 and H1 current members
                // plus S2.
                stringBuilder.Append(string.Join(", ", Enumerable.Range(0, count - i - 1).Select(j => (HierarchyCurrentMember(selectedData.SelectedSets[j])))));
                var selectedHierarchySet = selectedData.SelectedSets[count - i - 1];
                stringBuilder.Append(',');
                stringBuilder.Append(HierarchyTemplateOrSet(selectedHierarchySet));
                stringBuilder.Append(")}, All)");
            }
            else
            {
                var selectedHierarchySet = selectedData.SelectedSets[0];
                stringBuilder.Append(GetSet(selectedHierarchySet));
                stringBuilder.Append(',');
                // Uses the first hierarchy's template set when one is mapped, otherwise its
                // current member.
                stringBuilder.Append(HierarchyTemplateOrCurrentMember(selectedHierarchySet));
                stringBuilder.Append(", All)");
            }
        }

        private string GetSet(SelectedHierarchySet selectedHierarchySet)
        {
            // An empty or whitespace selection falls back to the hierarchy's default member, e.g.
            // [Date].[Year].DefaultMember.
            if (!string.IsNullOrWhiteSpace(selectedHierarchySet.SelectedSet)) return selectedHierarchySet.SelectedSet;
            return string.Format("{0}.DefaultMember", selectedHierarchySet.Hierarchy);
        }

        private string HierarchyTemplateOrSet(SelectedHierarchySet selectedHierarchySet)
        {
            return _hierarchy2SetTemplate.GetValueOrDefault(selectedHierarchySet.Hierarchy, GetSet(selectedHierarchySet));
        }

        private string HierarchyTemplateOrCurrentMember(SelectedHierarchySet selectedHierarchySet)
        {
            return _hierarchy2SetTemplate.GetValueOrDefault(selectedHierarchySet.Hierarchy, HierarchyCurrentMember(selectedHierarchySet));
        }

        private string HierarchyCurrentMember(SelectedHierarchySet selectedHierarchySet)
        {
            return selectedHierarchySet.Hierarchy + ".CurrentMember";
        }

        private void ProcessSelectedSets(SelectedData selectedData)
        {
            var transformedRows = GenerateRowsMdx(selectedData);
            // Puts each selected set on its own axis in order, e.g. S0 ON 0, S1 ON 1.
            var hierarchyGetSetStatic = string.Join(", ", selectedData.SelectedSets.Select((sh, i) => string.Format("{0} ON {1}",GetSet(sh), i)));
            var template = _pivotEditor.SubCubeProvider.Return(p => p.SubCubeString, (string)null);
            // Without a sub-cube template the query reads the cube by name; otherwise the template
            // is wrapped in parentheses as a subselect.
            var subCube = string.IsNullOrWhiteSpace(template)
                ? _pivotEditor.CubeName
                : String.Format("({0})", template);
            var mdx = String.Format("SELECT {0} FROM {1}", hierarchyGetSetStatic, subCube);
            // The Generate expression becomes axis 0 with an empty axis 1 over the inner select;
            // the doubled braces produce a literal {} through string.Format.
            var rowsms = string.Format("SELECT {0} ON 0, {{}} ON 1 FROM ({1})", transformedRows, mdx);
            _pivotEditor.UpdateSkeletonManager.AddRows(_pivotEditor._pivotTable.RowAxisData, rowsms);
        }
    }
}
