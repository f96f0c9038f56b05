/*
 * Builds MDX query text for a pivot editor from a PivotEditorQueryData description of the cube,
 * axes, slicer, calculated members, sub-cube and custom member properties. The constructor parses
 * the sub-cube query once. Each public Get method builds a select statement in the MDX object
 * model, then injects the sub-cube and the slicer into it, and renders it back to a string. The
 * custom-properties methods instead concatenate query text directly. Axis and cell property lists
 * are topped up with a fixed set of names, so the result always carries the metadata the editor
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;
using garsaNex.Core.Extensions;
using Lanvafen.Olap.Mdx.Compiler;
namespace Lanvafen.Olap.Core.PivotEditor
{
    public class PivotEditorMdxGenerator
    {
        /// <summary>
        /// Supplies the cube name, axis sets, slicer, calculated items and custom properties for
        /// every query this instance builds.
        /// </summary>
        private readonly PivotEditorQueryData _pivotEditorQueryData;
        /// <summary>
        /// The parsed sub-cube query, or null when the parsed text is not a select statement; it is
        /// shared by every query built here.
        /// </summary>
        private readonly MdxSelectStatement _subSelect;
        public PivotEditorMdxGenerator(PivotEditorQueryData pivotEditorQueryData)
        {
            _pivotEditorQueryData = pivotEditorQueryData;
            using (MdxDomProvider provider = MdxDomProvider.CreateProvider())
            {
                MdxObject subCubeMdxDom = provider.ParseMdx(pivotEditorQueryData.SubCubeMdxSelect);
                _subSelect = subCubeMdxDom as MdxSelectStatement;
            }
        } 

        /// <summary>
        /// MDX по объекту MDX DOM строковый вариант
        /// </summary>
        /// <param name="mdxDom">Объект MDX DOM</param>
        /// <returns>Строковый вариант</returns>
        public string GenerateStringFromMdxDom(MdxObject mdxDom)
        {
            using (MdxDomProvider provider = MdxDomProvider.CreateProvider())
            {
                StringBuilder queryBuilder = new StringBuilder();
                provider.GenerateMdxFromDom(mdxDom, queryBuilder, new MdxGeneratorOptions());
                return queryBuilder.ToString();
            }
        }

        /// <summary>
        /// Empty sets on axes 0 and 1 make the query return no cells, and the listed members with
        /// their properties come back on axis 2. For example, members [A].[x] and [A].[y] with
        /// property P give " SELECT {} ON 0, {} ON 1, {[A].[x], [A].[y]} DIMENSION PROPERTIES P ON
        /// 2  FROM [Cube]".
        /// </summary>
        public string GetCustomPropertiesMdx(List<MemberData> members, List<string> properties)
        {
            string customPropertiesMdx = string.Empty;
            customPropertiesMdx += " SELECT {} ON 0, {} ON 1, {";
            
            for (int i = 0; i < members.Count; i++)
            {
                customPropertiesMdx += members[i].UniqueName;
                // The separator goes after every item except the last; an empty list leaves the
                // braces empty.
                if (i != members.Count - 1)
                {
                    customPropertiesMdx += ", ";
                }
            }
            
            customPropertiesMdx += "} DIMENSION PROPERTIES ";
            
            for (int i = 0; i < properties.Count; i++)
            {
                customPropertiesMdx += properties[i];
                if (i != properties.Count - 1)
                {
                    customPropertiesMdx += ", ";
                }
            }

            customPropertiesMdx += " ON 2 ";

            customPropertiesMdx += " FROM " + this.AddMdxBrackets(_pivotEditorQueryData.CubeName);

            return customPropertiesMdx;
        }

        /// <summary>
        /// Limits the set to its first 1000 tuples, starting at index 0, and places it on axis 0.
        /// For example, "[D].[H].Members" becomes "subset([D].[H].Members,0,1000)".
        /// </summary>
        public string GetMdxAbstractAxisWithSubset1K(string set)
        {
            set = string.Format("subset({0},0,1000)", set);
            MdxSelectStatement mdxSelect = GenerateAxisSelectStatement(set, 0);

            InjectSubCube(mdxSelect);
            InjectSlicerClauses(mdxSelect);
            return GenerateStringFromMdxDom(mdxSelect);
        }

        public string GetMdxDesignColumns()
        {
            MdxSelectStatement columnsSelect = GenerateAxisSelectStatement(_pivotEditorQueryData.ColumnMdxSelect, 0);

            InjectSubCube(columnsSelect);
            InjectSlicerClauses(columnsSelect);
            return GenerateStringFromMdxDom(columnsSelect);
        }

        public string GetMdxDesignRows()
        {
            MdxSelectStatement rowsSelect = GenerateAxisSelectStatement(_pivotEditorQueryData.RowMdxSelect, 1);

            InjectSubCube(rowsSelect);
            InjectSlicerClauses(rowsSelect);
            return GenerateStringFromMdxDom(rowsSelect);
        }

        public string GetMdxForCells(CellSetData cellSetData)
        {
            MdxSelectStatement mdxSelect = GenerateMdx(cellSetData);

            InjectSubCube(mdxSelect);
            InjectSlicerClauses(mdxSelect);
            return GenerateStringFromMdxDom(mdxSelect);
        }

        /// <summary>
        /// Gives each hierarchy its own axis, numbered from 2 upward, so two entries produce ON 2
        /// and ON 3. Property names are qualified with the hierarchy, as in "[D].[H].[Caption]".
        /// </summary>
        internal string GetCustomPropertiesMdx(IEnumerable<CustomPropertiesHierarchy> customProps)
        {
            string customPropertiesMdx = string.Empty;
            customPropertiesMdx += " SELECT {} ON 0, {} ON 1, ";
            int axesCount = 2;

            foreach (var customProp in customProps)
            {
                var members = customProp.Members;
                var hierarchy = customProp.Hierarchy;
                customPropertiesMdx += " {";

                for (int i = 0; i < members.Count; i++)
                {
                    customPropertiesMdx += members[i].UniqueName;
                    if (i != members.Count - 1)
                    {
                        customPropertiesMdx += ", ";
                    }
                }

                customPropertiesMdx += "} ";
                customPropertiesMdx += " DIMENSION PROPERTIES ";
                var properties = customProp.Properties;

                for (int i = 0; i < properties.Count; i++)
                {
                    customPropertiesMdx += string.Format("{0}.[{1}]", hierarchy, properties[i].Caption);
                    if (i != properties.Count - 1)
                    {
                        customPropertiesMdx += ", ";
                    }
                }

                customPropertiesMdx += " ON " + axesCount++;

                // Compares against the last element so that no comma follows the final axis.
                if (customProps.Last() != customProp)
                {
                    customPropertiesMdx += ", ";
                }
            }

            customPropertiesMdx += " FROM " + this.AddMdxBrackets(_pivotEditorQueryData.CubeName);

            return customPropertiesMdx;
        }

        /// <summary>
        /// Wraps a bare name in brackets, so "Sales" becomes "[Sales]". A name that already starts
        /// with "[" is returned unchanged, and so is a null or empty name.
        /// </summary>
        private string AddMdxBrackets(string uniqueName)
        {
            if (!string.IsNullOrEmpty(uniqueName))
            {
                if (!uniqueName.StartsWith("["))
                    uniqueName = "[" + uniqueName + "]";
            }
            return uniqueName;
        }
        private void EnsureCellPropertiesPresent(MdxObjectList<MdxExpression> list)
        {
            Func<string, MdxExpression> newCreator = (value) => new MdxObjectReferenceExpression(value);

            EnsureConstantPresent(list, "BACK_COLOR", newCreator);
            EnsureConstantPresent(list, "FORE_COLOR", newCreator);
            EnsureConstantPresent(list, "FONT_NAME", newCreator);
            EnsureConstantPresent(list, "FONT_SIZE", newCreator);
            EnsureConstantPresent(list, "FONT_FLAGS", newCreator);
            EnsureConstantPresent(list, "FORMAT_STRING", newCreator);
            EnsureConstantPresent(list, "VALUE", newCreator);
            EnsureConstantPresent(list, "FORMATTED_VALUE", newCreator);
            EnsureConstantPresent(list, "UPDATEABLE", newCreator);
            EnsureConstantPresent(list, "ACTION_TYPE", newCreator);
            EnsureConstantPresent(list, "CELL_ORDINAL", newCreator);
        }
        /// <summary>
        /// A constant matches on its Value and an object reference matches on its UniqueName, so a
        /// name already present in either form is not added again. Other expression kinds never
        /// match.
        /// </summary>
        private void EnsureConstantPresent(MdxObjectList<MdxExpression> list, string value,
            Func<string, MdxExpression> newCreator)
        {
            bool found = false;

            foreach (MdxExpression expr in list)
            {
                if (expr is MdxConstantExpression)
                    found = (((MdxConstantExpression)expr).Value == value);
                else if (expr is MdxObjectReferenceExpression)
                    found = (((MdxObjectReferenceExpression)expr).UniqueName == value);

                if (found)
                    break;
            }

            if (!found)
                list.Add(newCreator(value));
        }
        /// <summary>
        /// Descends to the innermost sub-select, because only that level names a real cube. An
        /// existing cube specification is kept, so after the first assignment the shared sub-select
        /// keeps that cube for later calls.
        /// </summary>
        private void EnsureCubeNameAssigned(MdxSelectStatement select, MdxObject defaultCubeName)
        {
            while (select.SubSelect != null)
                select = select.SubSelect;

            if (select.CubeSpecification == null)
            {
                select.CubeSpecification = defaultCubeName;
            }
        }
        /// <summary>
        /// For each hierarchy on the axis, adds its configured property names as object references.
        /// A hierarchy with no lookup result is skipped, and nothing is added when no custom
        /// properties are configured.
        /// </summary>
        private void EnsureCustomProperties(MdxObjectList<MdxExpression> list, IEnumerable<string> hierarchy)
        {
            if (_pivotEditorQueryData.CustomProperties != null)
            {
                Func<string, MdxExpression> newCreator = (value) => new MdxObjectReferenceExpression(value);

                foreach (var h in hierarchy)
                {
                    var customPropList = _pivotEditorQueryData.CustomProperties.GetValueOrDefault(h, null);

                    if (customPropList != null)
                    {
                        foreach (var cp in customPropList)
                        {
                            EnsureConstantPresent(list, cp, newCreator);
                        }
                    }
                }

            }
        }
        private void EnsureDimensionPropertiesPresent(MdxObjectList<MdxExpression> list)
        {
            Func<string, MdxExpression> newCreator = (value) => new MdxConstantExpression(value);

            EnsureConstantPresent(list, "PARENT_UNIQUE_NAME", newCreator);
            EnsureConstantPresent(list, "HIERARCHY_UNIQUE_NAME", newCreator);
            EnsureConstantPresent(list, "CUSTOM_ROLLUP", newCreator);
            EnsureConstantPresent(list, "UNARY_OPERATOR", newCreator);
            EnsureConstantPresent(list, "KEY0", newCreator);
        }
        /// <summary>
        /// Does nothing when the cell set has no axis at this index. Otherwise it replaces an
        /// existing axis at that position or appends a new one, so calling it for axis 0 and then
        /// axis 1 keeps them in order.
        /// </summary>
        private void GenerateAxis(CellSetData cs, MdxSelectStatement select, int axisNum)
        {
            // Проверяем есть ли данные по оси
            if (cs.Axes.Count > axisNum)
            {
                AxisData axisData = cs.Axes[axisNum];
                AxisMdxSetGenerator generator = new AxisMdxSetGenerator(axisData);
                generator.Generate();
                MdxConstantExpression axisConstExpr = new MdxConstantExpression(generator.Set);
                MdxAxis axis = new MdxAxis(axisNum.ToString(CultureInfo.InvariantCulture), axisConstExpr);
                this.EnsureDimensionPropertiesPresent(axis.DimensionProperties);
                // Distinct hierarchy names keep each hierarchy's properties from being looked up
                // more than once per axis.
                this.EnsureCustomProperties(axis.DimensionProperties,
                    axisData.Members.Values.Select(m => m.HierarchyUniqueName).Distinct());

                if (select.Axes.Count > axisNum)
                    select.Axes[axisNum] = axis;
                else
                    select.Axes.Add(axis);
            }
        }
        private MdxSelectStatement GenerateAxisSelectStatement(string set, int axisNum)
        {
            MdxSelectStatement select = new MdxSelectStatement();

            this.EnsureCellPropertiesPresent(select.CellProperties);

            MdxAxis columnOrRowAxis;
            // An MDX query cannot use axis 1 without axis 0, so a row query gets an empty column
            // axis first.
            if (axisNum == 1)
            {
                columnOrRowAxis = new MdxAxis("0", new MdxConstantExpression("{}"));
                this.EnsureDimensionPropertiesPresent(columnOrRowAxis.DimensionProperties);

                select.Axes.Add(columnOrRowAxis);
            }

            MdxConstantExpression setConstExpr = new MdxConstantExpression(set);
            MdxAxis setAxis = new MdxAxis(axisNum.ToString(CultureInfo.InvariantCulture), setConstExpr);
            this.EnsureDimensionPropertiesPresent(setAxis.DimensionProperties);

            select.Axes.Add(setAxis);

            InjectWithStatements(select);

            // The plain cube name is used only when nothing else set a cube. InjectSubCube later
            // reads this reference as the default cube for the sub-select.
            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(this.AddMdxBrackets(_pivotEditorQueryData.CubeName));
            }

            return select;
        }
        private MdxSelectStatement GenerateMdx(CellSetData cellSetData)
        {
            MdxSelectStatement select = new MdxSelectStatement();

            this.EnsureCellPropertiesPresent(select.CellProperties);

            this.GenerateAxis(cellSetData, select, 0);
            this.GenerateAxis(cellSetData, select, 1);

            InjectWithStatements(select);

            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(this.AddMdxBrackets(_pivotEditorQueryData.CubeName));
            }

            return select;
        }
        /// <summary>
        /// Combines every non-blank slicer member into a single tuple and replaces any existing
        /// WHERE expression with it. When every member name is blank, the WHERE clause is left
        /// untouched.
        /// </summary>
        private void InjectSlicerClauses(MdxSelectStatement select)
        {
            var slicer = _pivotEditorQueryData.Slicer;

            if (slicer != null && slicer.Count > 0)
            {
                MdxTupleExpression mdxTuple = new MdxTupleExpression();
                foreach (var tuple in slicer)
                {
                    if (string.IsNullOrWhiteSpace(tuple.MemberUniqueName))
                        continue;
                    
                    MdxObjectReferenceExpression memberRef = new MdxObjectReferenceExpression(tuple.MemberUniqueName, tuple.MemberUniqueName, MdxObjectReferenceKind.Path);

                    mdxTuple.Members.Add(memberRef);
                }

                if (mdxTuple.Members.Count > 0)
                {
                    if (select.Where == null)
                    {
                        select.Where = new MdxWhereClause();
                    }

                    select.Where.Expression = mdxTuple;
                }
            }
        }
        /// <summary>
        /// Attaches the parsed sub-cube as the source of the innermost select. It must run after
        /// the cube reference is set, because that reference becomes the sub-select's cube when the
        /// sub-select has none of its own.
        /// </summary>
        private void InjectSubCube(MdxSelectStatement select)
        {
            if (_subSelect == null)
                return;

            while (select.SubSelect != null)
                select = select.SubSelect;

            this.EnsureCubeNameAssigned(_subSelect, select.Cube);
            select.CubeSpecification = _subSelect;
        }
        private void InjectWithStatements(MdxSelectStatement select)
        {
            if (_pivotEditorQueryData.CalculatedItems == null || !_pivotEditorQueryData.CalculatedItems.Any())
                return;

            // Indexes the existing WITH items by name so that calculated items update them in
            // place. ToDictionary throws when two existing items share a name.
            Dictionary<string, MdxWithClauseItem> withMembers =
                select.With.ToDictionary(withClause => withClause.Name.UniqueName);

            foreach (CalculatedMemberDesign tuple in _pivotEditorQueryData.CalculatedItems.Where(tuple => !string.IsNullOrWhiteSpace(tuple.Name) && !string.IsNullOrWhiteSpace(tuple.Expression)))
            {
                MdxWithMemberItem withMember;
                if (withMembers.ContainsKey(tuple.Name))
                {
                    // An existing item of the same name that is not a member item yields null, and
                    // the null check below then skips it.
                    withMember = withMembers[tuple.Name] as MdxWithMemberItem;
                }
                else
                {
                    withMember = new MdxWithMemberItem();
                    select.With.Add(withMember);
                }

                if (withMember != null)
                {
                    withMember.Name = new MdxObjectReferenceExpression(tuple.Name);
                    withMember.Expression = new MdxConstantExpression(tuple.Expression);
                    // Cleared so that properties from an earlier definition do not stay on the
                    // redefined member.
                    withMember.CalcProperties.Clear();
                }
            }
        }
    }
}
