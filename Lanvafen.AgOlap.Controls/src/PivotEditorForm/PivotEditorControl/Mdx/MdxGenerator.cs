/*
 * Builds MDX SELECT queries for the pivot editor as an MDX object tree and renders them to text
 * through MdxDomProvider. Each tree builder fills its axes, either from AxisData through
 * AxisMdxSetGenerator or from ready set strings. It then adds fixed cell and dimension properties,
 * merges the calculated members into WITH and falls back to the bracketed cube name. Only after
 * that does it nest the provider's subcube and set the slicer WHERE tuple, because the subcube
 * takes over the cube reference already on the statement. The two GetCustomPropertiesMdx methods
 * instead join plain strings and apply neither subcube nor slicer.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx
{
    using System.Collections.Generic;
    using System.Globalization;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Core.PivotEditor;

    using Lanvafen.Olap.Mdx;
    using Lanvafen.Olap.Mdx.Compiler;

    using System;
    using System.Linq;

    using System.Text;

    internal class MdxGenerator
    {
        private readonly List<SetToHierarchyForSubCubeDesign> _hierarchyFilters;
        /// <summary>
        /// The providers are kept and read again on each query build, through GetCubSelect and
        /// Slicer, so null providers are allowed and simply skip subcube or slicer; CalculatedItems
        /// must not be null because Any() is called on it.
        /// </summary>
        public MdxGenerator(string cubeName, ISubSelectProvider subCube, ISlicerProvider slicer, IEnumerable<CalculatedMemberDesign> calculatedItems, List<SetToHierarchyForSubCubeDesign> hierarchyFilters)
        {
            _hierarchyFilters = hierarchyFilters;
            this.CubeName = cubeName;
            this.SubCubeProvider = subCube;
            this.SlicerProvider = slicer;
            this.CalculatedItems = calculatedItems;
        }

        public IEnumerable<CalculatedMemberDesign> CalculatedItems { get; private set; }

        public string CubeName { get; set; }

        public ISubSelectProvider SubCubeProvider { get; private set; }

        public ISlicerProvider SlicerProvider { get; private set; }

        /// <summary>
        /// Генерирует MDX запрос по строкам и столбцам 
        /// реузльтатов кроссфильтрации
        /// </summary>
        /// <param name="cellSetData"></param>
        /// <param name="set3Axis"></param>
        /// <returns></returns>
        public string GetMdxForCells(CellSetData cellSetData, string set3Axis, Func<string, List<string>> getNecessaryCustomProperties = null)
        {
            // GenerateMdx has already filled axes 0 and 1, the WITH members and the cube
            // reference, so only the subcube and slicer remain to be applied.
            var select = this.GenerateMdx(cellSetData, set3Axis, getNecessaryCustomProperties);

            this.InjectSubCube(select);
            InjectSlicerClauses(select);

            return this.GenerateStringFromMdxDom(select);
        }

        public string GetMdxForCells(string setRows, string setColumns, string set3Axis)
        {
            // Both sets are required because they become axes 0 and 1; set3Axis is optional and
            // adds axis 2 only when it is not empty.
            if (string.IsNullOrEmpty(setRows) || string.IsNullOrEmpty(setColumns))
            {
                throw new ArgumentException("setRows or setColumns cannot be null.");
            }

            var select = new MdxSelectStatement();
            this.EnsureCellPropertiesPresent(select.CellProperties);

            // Columns go on axis 0 and rows on axis 1, added in this order so that each appended
            // axis lands at the index matching its name.
            this.IncludeAdditionalAxis(select, setColumns, 0);
            this.IncludeAdditionalAxis(select, setRows, 1);

            if (!string.IsNullOrEmpty(set3Axis))
            {
                this.IncludeAdditionalAxis(select, set3Axis, 2);
            }

            this.InjectWithStatements(select);

            // Runs before InjectSubCube, which hands this cube reference to the innermost level of
            // the subselect when that level has no cube of its own.
            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(AddMdxBrackets(CubeName));
            }

            this.InjectSubCube(select);
            InjectSlicerClauses(select);

            var result = this.GenerateStringFromMdxDom(select);
            return result;
        }

        public string GetMdxForCells(AxisData axis, string set, string set3Axis, int axisNumWithSet, Func<string, List<string>> getNecessaryCustomProperties = null)
        {
            // Only 0 and 1 are accepted: the set string goes on axisNumWithSet and the AxisData
            // members on the other axis, e.g. 0 puts the set on columns and the AxisData on rows.
            if (axisNumWithSet != 1 && axisNumWithSet != 0)
            {
                throw new ArgumentException("axisNumWithSet equal 0 or 1");
            }

            if (string.IsNullOrEmpty(set))
            {
                throw new ArgumentException("set cannot be null or empty");
            }

            var select = new MdxSelectStatement();
            this.EnsureCellPropertiesPresent(select.CellProperties);

            if (axisNumWithSet == 0)
            {
                this.IncludeAdditionalAxis(select, set, 0);
                this.GenerateAxis(axis, select, 1, getNecessaryCustomProperties);
            }
            else
            {
                this.GenerateAxis(axis, select, 0, getNecessaryCustomProperties);
                this.IncludeAdditionalAxis(select, set, 1);
            }

            if (!string.IsNullOrEmpty(set3Axis))
            {
                this.IncludeAdditionalAxis(select, set3Axis, 2);
            }

            this.InjectWithStatements(select);

            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(AddMdxBrackets(CubeName));
            }

            this.InjectSubCube(select);
            InjectSlicerClauses(select);

            var result = this.GenerateStringFromMdxDom(select);
            return result;
        }

        private MdxSelectStatement GenerateMdx(CellSetData cellSetData, string set3Axis, Func<string, List<string>> getNecessaryCustomProperties)
        {
            var select = new MdxSelectStatement();
            this.EnsureCellPropertiesPresent(select.CellProperties);

            // cellSetData.Axes needs at least two entries; the first becomes columns and the
            // second rows.
            this.GenerateAxis(cellSetData.Axes[0], select, 0, getNecessaryCustomProperties);
            this.GenerateAxis(cellSetData.Axes[1], select, 1, getNecessaryCustomProperties);

            if (!string.IsNullOrEmpty(set3Axis))
            {
                this.IncludeAdditionalAxis(select, set3Axis, 2);
            }

            this.InjectWithStatements(select);

            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(AddMdxBrackets(CubeName));
            }

            return select;
        }

        /// <summary>
        /// Turns all slicer items into one tuple in WHERE; items with a blank unique name are
        /// dropped, and if none remain the WHERE clause is left as it was. An existing WHERE
        /// expression is replaced, not merged.
        /// </summary>
        private void InjectSlicerClauses(MdxSelectStatement select)
        {
            if (this.SlicerProvider != null)
            {
                var slicerItems = this.SlicerProvider.Slicer;

                if (slicerItems.Count > 0)
                {
                    var tuple = new MdxTupleExpression();

                    foreach (var item in slicerItems)
                    {
                        if (!string.IsNullOrWhiteSpace(item.MemberUniqueName))
                        {
                            var memberExp = new MdxObjectReferenceExpression(
                                item.MemberUniqueName,
                                item.MemberUniqueName,
                                MdxObjectReferenceKind.Member);
                            tuple.Members.Add(memberExp);
                        }
                    }

                    if (tuple.Members.Count > 0)
                    {
                        if (select.Where == null)
                        {
                            select.Where = new MdxWhereClause();
                        }

                        select.Where.Expression = tuple;
                    }
                }
            }
        }

        /// <summary>
        /// Merges CalculatedItems into the WITH clause by name: items with a blank name or
        /// expression are skipped, a name already present reuses that WITH item, and any other name
        /// gets a new member item appended.
        /// </summary>
        private void InjectWithStatements(MdxSelectStatement select)
        {
            if (CalculatedItems.Any())
            {
                var withClausesMap = new Dictionary<string, MdxWithClauseItem>();
                foreach (var item in select.With)
                {
                    withClausesMap.Add(item.Name.UniqueName, item);
                }

                MdxWithMemberItem member;
                foreach (var item in CalculatedItems)
                {
                    if (!string.IsNullOrWhiteSpace(item.Name) && !string.IsNullOrWhiteSpace(item.Expression))
                    {
                        member = null;

                        if (withClausesMap.ContainsKey(item.Name))
                        {
                            // A WITH item with this name that is not a member item gives null
                            // here, and the calculated item is then skipped.
                            member = withClausesMap[item.Name] as MdxWithMemberItem;
                        }
                        else
                        {
                            member = new MdxWithMemberItem();
                            select.With.Add(member);
                        }

                        if (member != null)
                        {
                            member.Name = new MdxObjectReferenceExpression(item.Name);
                            // The expression text is stored as a constant rather than parsed, and
                            // old calculation properties of a reused item are cleared.
                            member.Expression = new MdxConstantExpression(item.Expression);
                            member.CalcProperties.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds empty axes 0 and 1 so that only axis 2 returns data, which carries the requested
        /// dimension properties of the members. Member and property names are joined as given,
        /// with no brackets or escaping.
        /// </summary>
        public string GetCustomPropertiesMdx(List<MemberData> members, List<string> properties)
        {
            // Built as plain text, so neither subcube nor slicer applies. Example: members [A] and
            // [B] with property P on cube Cube give " SELECT {} ON 0, {} ON 1, {[A], [B]}
            // DIMENSION PROPERTIES P ON 2  FROM [Cube]".
            var mdx = string.Empty;
            mdx += " SELECT {} ON 0, {} ON 1, {";
            for (var i = 0; i < members.Count; i++)
            {
                mdx += members[i].UniqueName;
                if (i != members.Count - 1)
                {
                    mdx += ", ";
                }
            }

            mdx += "} DIMENSION PROPERTIES ";
            for (var i = 0; i < properties.Count; i++)
            {
                mdx += properties[i];
                if (i != properties.Count - 1)
                {
                    mdx += ", ";
                }
            }

            mdx += " ON 2 ";

            // CubeName is wrapped by AddMdxBrackets, as in the other generator methods.
            mdx = mdx + " FROM " + AddMdxBrackets(CubeName);

            return mdx;
        }

        public string GenerateStringFromMdxDom(Lanvafen.Olap.Mdx.MdxObject mdxDom)
        {
            // Each call creates and disposes its own provider and renders with default generator
            // options.
            using (var provider = Lanvafen.Olap.Mdx.Compiler.MdxDomProvider.CreateProvider())
            {
                var builder = new StringBuilder();
                provider.GenerateMdxFromDom(mdxDom, builder, new Lanvafen.Olap.Mdx.Compiler.MdxGeneratorOptions());
                return builder.ToString();
            }
        }

        /// <summary>
        /// Walks the outer statement down to its innermost subselect and sets subSelect as that
        /// level's cube specification; first, that level's Cube is passed to the innermost level of
        /// subSelect if it has no cube specification, so the nested query still names a cube.
        /// </summary>
        internal static void InjectSubCube(MdxSelectStatement select, MdxSelectStatement subSelect)
        {
            for (; select.SubSelect != null; select = select.SubSelect) { }

            // set cube name to the subselect
            EnsureCubeNameAssigned(subSelect, select.Cube);

            select.CubeSpecification = subSelect;
        }

        private void InjectSubCube(MdxSelectStatement select)
        {
            if (this.SubCubeProvider != null)
            {
                var subCube = this.SubCubeProvider.GetCubSelect();

                if (subCube != null)
                {
                    InjectSubCube(select, subCube);
                }
            }
        }

        private static void EnsureCubeNameAssigned(MdxSelectStatement select, MdxObject defaultCubeName)
        {
            // Only the deepest level of the given statement receives the default cube.
            for (; select.SubSelect != null; select = select.SubSelect) { }

            if (select.CubeSpecification == null)
            {
                select.CubeSpecification = defaultCubeName;
            }
        }

        /// <summary>
        /// Builds the axis set text from AxisData with AxisMdxSetGenerator, adds the fixed
        /// dimension properties and, when a callback is given, the custom properties of each
        /// distinct hierarchy whose members are on the axis.
        /// </summary>
        private void GenerateAxis(AxisData currentAxis, MdxSelectStatement select, int axisNum, Func<string, List<string>> getNecessaryCustomProperties = null)
        {
            var axisMdxSetGenerator = new AxisMdxSetGenerator(currentAxis);
            axisMdxSetGenerator.Generate();
            var mdxConstExp = new MdxConstantExpression(axisMdxSetGenerator.Set);
            var axis = new MdxAxis(axisNum.ToString(CultureInfo.InvariantCulture), mdxConstExp);

            EnsureDimensionPropertiesPresent(axis.DimensionProperties);

            EnsureCustomProperties(
                        axis.DimensionProperties,
                        currentAxis.Members.Values.Select(m => m.HierarchyUniqueName).Distinct(),
                        getNecessaryCustomProperties);

            // Replaces an axis already at this index, otherwise appends; appending yields the
            // right index only when all lower axes exist, which is why callers add axes in
            // ascending order.
            if (select.Axes.Count > axisNum)
            {
                select.Axes[axisNum] = axis;
            }
            else
            {
                select.Axes.Add(axis);
            }
        }
        private void IncludeAdditionalAxis(MdxSelectStatement select, string set, int axisNum)
        {
            var mdxConstExp = new MdxConstantExpression(set);
            var axis = new MdxAxis(axisNum.ToString(CultureInfo.InvariantCulture), mdxConstExp);

            EnsureDimensionPropertiesPresent(axis.DimensionProperties);

            if (select.Axes.Count > axisNum)
            {
                select.Axes[axisNum] = axis;
            }
            else
            {
                select.Axes.Add(axis);
            }
        }

        /// <summary>
        /// Without a callback nothing is added. The callback is asked once per hierarchy name, and
        /// each returned property is added as an object reference unless the same name is already
        /// listed, so properties shared by hierarchies appear once.
        /// </summary>
        void EnsureCustomProperties(MdxObjectList<MdxExpression> list, IEnumerable<string> hierarchy, Func<string, List<string>> getNecessaryCustomProperties)
        {
            if(getNecessaryCustomProperties == null)
            {
                return;
            }

            Func<string, MdxExpression> constantValueSetter = 
                (value) => { return new MdxObjectReferenceExpression(value); };

            foreach(var item in hierarchy)
            {
                var customProps = getNecessaryCustomProperties.Invoke(item);
                foreach (var saveProp in customProps)
                {
                    this.EnsureConstantPresent(list, saveProp, constantValueSetter);
                }
            }
        }
        /// <summary>
        /// Cell properties are added as object references and dimension properties below as
        /// constants; EnsureConstantPresent matches both kinds by text, so repeated calls on one
        /// list add nothing twice.
        /// </summary>
        private void EnsureCellPropertiesPresent(MdxObjectList<MdxExpression> list)
        {
            Func<string, MdxExpression> constantValueSetter =
                (value) => { return new MdxObjectReferenceExpression(value); };

            this.EnsureConstantPresent(list, "BACK_COLOR", constantValueSetter);
            this.EnsureConstantPresent(list, "FORE_COLOR", constantValueSetter);
            this.EnsureConstantPresent(list, "FONT_NAME", constantValueSetter);
            this.EnsureConstantPresent(list, "FONT_SIZE", constantValueSetter);
            this.EnsureConstantPresent(list, "FONT_FLAGS", constantValueSetter);
            this.EnsureConstantPresent(list, "FORMAT_STRING", constantValueSetter);
            this.EnsureConstantPresent(list, "VALUE", constantValueSetter);
            this.EnsureConstantPresent(list, "FORMATTED_VALUE", constantValueSetter);
            this.EnsureConstantPresent(list, "UPDATEABLE", constantValueSetter);
            this.EnsureConstantPresent(list, "ACTION_TYPE", constantValueSetter);
            this.EnsureConstantPresent(list, "CELL_ORDINAL", constantValueSetter);
        }

        private void EnsureDimensionPropertiesPresent(MdxObjectList<MdxExpression> list)
        {
            Func<string, MdxExpression> mdxValue =
                (value) => { return new MdxConstantExpression(value); };

            this.EnsureConstantPresent(list, "PARENT_UNIQUE_NAME", mdxValue);
            this.EnsureConstantPresent(list, "HIERARCHY_UNIQUE_NAME", mdxValue);
            this.EnsureConstantPresent(list, "CUSTOM_ROLLUP", mdxValue);
            this.EnsureConstantPresent(list, "UNARY_OPERATOR", mdxValue);
            this.EnsureConstantPresent(list, "KEY0", mdxValue);
        }

        /// <summary>
        /// Linear search comparing a constant's Value or a reference's UniqueName with value by
        /// exact, case-sensitive equality; other expression kinds never match. newCreator decides
        /// which kind of expression is added when no match is found.
        /// </summary>
        private void EnsureConstantPresent(MdxObjectList<MdxExpression> list, string value, Func<string, MdxExpression> newCreator)
        {
            var found = false;
            foreach (var item in list)
            {
                if (item is MdxConstantExpression)
                {
                    found = ((MdxConstantExpression)item).Value == value;
                }
                else if (item is MdxObjectReferenceExpression)
                {
                    found = ((MdxObjectReferenceExpression)item).UniqueName == value;
                }

                if (found)
                {
                    break;
                }
            }

            if (!found)
            {
                list.Add(newCreator(value));
            }
        }

        /// <summary>
        /// "Sales" becomes "[Sales]"; a name already starting with "[" and a null or empty name are
        /// returned unchanged.
        /// </summary>
        private string AddMdxBrackets(string uniqueName)
        {
            if (!string.IsNullOrEmpty(uniqueName) && !uniqueName.StartsWith("["))
            {
                uniqueName = "[" + uniqueName + "]";
            }

            return uniqueName;
        }

        /// <summary>
        /// Restrict subset to 1000
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public string GetMdxAbstractAxisWithSubset1K(string set, string subCube = null)
        {
            // subset(set,0,1000) keeps at most the first 1000 tuples of the set, starting at index
            // 0, and the result goes on axis 0.
            set = string.Format("subset({0},0,1000)", set);
            MdxSelectStatement select = GenerateAxisSelectStatement(set, 0);

            // Without subCube text the provider's subselect is used; otherwise subCube is parsed
            // as a SELECT statement and nested instead, and the provider is not consulted.
            if(string.IsNullOrEmpty(subCube))
            {
                this.InjectSubCube(select);
            }
            else
            {
                using (var provider = MdxDomProvider.CreateProvider())
                {
                    MdxSelectStatement subSelect = provider.ParseMdx(subCube) as MdxSelectStatement;
                    MdxGenerator.InjectSubCube(select, subSelect);
                }
            }
            InjectSlicerClauses(select);

            return this.GenerateStringFromMdxDom(select);
        }

        public string GetMdxDesignColumns(string setColumns)
        {
            // The set alone goes on axis 0, with the same subcube and slicer as the cell queries.
            MdxSelectStatement select = GenerateAxisSelectStatement(setColumns, 0);
            this.InjectSubCube(select);
            InjectSlicerClauses(select);

            return this.GenerateStringFromMdxDom(select);
        }

        private MdxSelectStatement GenerateAxisSelectStatement(string set, int axisNum)
        {
            var select = new MdxSelectStatement();
            this.EnsureCellPropertiesPresent(select.CellProperties);
            // In MDX an axis 1 requires axis 0, so for rows an empty {} columns axis is added
            // first.
            if (axisNum == 1)
            {
                MdxAxis axisEmpty = new MdxAxis("0", new MdxConstantExpression("{}"));
                this.EnsureDimensionPropertiesPresent(axisEmpty.DimensionProperties);
                select.Axes.Add(axisEmpty);
            }
            var mdxConstExp = new MdxConstantExpression(set);
            var axis = new MdxAxis(axisNum.ToString(CultureInfo.InvariantCulture), mdxConstExp);

            this.EnsureDimensionPropertiesPresent(axis.DimensionProperties);

            select.Axes.Add(axis);

            this.InjectWithStatements(select);

            if (select.Cube == null && select.CubeSpecification == null)
            {
                select.Cube = new MdxObjectReferenceExpression(AddMdxBrackets(CubeName));
            }

            return select;
        }

        public string GetMdxDesignRows(string setRows)
        {
            // Axis 0 stays empty here and the rows set is placed on axis 1.
            MdxSelectStatement select = GenerateAxisSelectStatement(setRows, 1);
            this.InjectSubCube(select);
            InjectSlicerClauses(select);

            return this.GenerateStringFromMdxDom(select);
        }

        /// <summary>
        /// Gives each hierarchy its own axis from 2 upward, with properties qualified as
        /// hier.[Caption]. Example: a single entry with hierarchy [H], member [H].[m] and caption
        /// Name gives " SELECT {} ON 0, {} ON 1,  {[H].[m]}  DIMENSION PROPERTIES [H].[Name] ON 2
        /// FROM [Cube]".
        /// </summary>
        internal string GetCustomPropertiesMdx(IEnumerable<CustomPropertiesHierarchy> customProps)
        {
            var mdx = string.Empty;
            mdx += " SELECT {} ON 0, {} ON 1, ";
            var axisNum = 2;
            foreach (var propItem in customProps)
            {
                List<MemberData> members = propItem.Members;
                string hier = propItem.Hierarchy;

                mdx += " {";
                for (var i = 0; i < members.Count; i++)
                {
                    mdx += members[i].UniqueName;
                    if (i != members.Count - 1)
                    {
                        mdx += ", ";
                    }
                }
                mdx += "} ";

                mdx += " DIMENSION PROPERTIES ";
                var properties = propItem.Properties;
                for (var i = 0; i < properties.Count; i++)
                {
                    mdx += string.Format("{0}.[{1}]", hier, properties[i].Caption);
                    if (i != properties.Count - 1)
                    {
                        mdx += ", ";
                    }
                }
                mdx += " ON " + axisNum++;

                // Comparing with the last element puts a comma between axes but not after the
                // final one; customProps is enumerated again for each item.
                if(customProps.Last() != propItem)
                {
                    mdx += ", ";
                }
            }

            mdx = mdx + " FROM " + AddMdxBrackets(CubeName);

            return mdx;
        }
    }
}
