/*
 * Builds a Common.MdxLayoutBody from a dynamic layout object. It copies the cube name, sub-cube,
 * header and footer grids and designer settings, then walks the Rows, Columns, Data, Filters,
 * CalculatedMembers, CalculatedNamedSets and CustomCellsConditions collections and turns each
 * qualifying entry into an MdxItemWrapper or a string. Designer settings and per-item composite
 * filters are built by GetJsonMDXDesignerSettingWrapper and CreateCompositeFilter, both members of
 * this partial class. Because the input is dynamic, every member name used here is resolved at run
 * time and is not checked by the compiler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Providers;
using System.Web;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Managers
{
    public partial class JsonMdxLayoutManager
    {
        /// <summary>
        /// Returns a new body on every call, and each list in it is filled only from the matching
        /// collection of data.
        /// </summary>
        public Common.MdxLayoutBody GenerateMdxLayoutBody(dynamic data)
        {
            Common.MdxLayoutBody mdxLayoutBody = new Common.MdxLayoutBody();
            mdxLayoutBody.CubeName = data.CubeName;
            mdxLayoutBody.SubCubeGlobal = data.SubCubeGlobal;
            // The MDX query text and its state both start empty, so the query has to be produced
            // later from the wrappers collected here.
            mdxLayoutBody.MDXQuery = "";
            mdxLayoutBody.DesignerSetting = GetJsonMDXDesignerSettingWrapper(data.DesignerSetting);
            mdxLayoutBody.HeaderXamlTextGrid = data.HeaderXamlTextGrid; 
            mdxLayoutBody.FooterXamlTextGrid = data.FooterXamlTextGrid;
            mdxLayoutBody.MDXQueryState = string.Empty;
            // Every list is created before any loop runs, so an empty input collection leaves an
            // empty list rather than null.
            mdxLayoutBody.AreaWrappersRows = new List<MdxItemWrapper>();
            mdxLayoutBody.AreaWrappersColumns = new List<MdxItemWrapper>();
            mdxLayoutBody.AreaWrappersData = new List<MdxItemWrapper>();
            mdxLayoutBody.AreaWrappersFilter = new List<MdxItemWrapper>();
            mdxLayoutBody.CalculatedMembers = new List<MdxItemWrapper>();
            mdxLayoutBody.CalculatedNamedSets = new List<MdxItemWrapper>();
            mdxLayoutBody.CustomCellsConditions = new List<string>();

            #region AreaWrappersRows
            // The three checks below are independent ifs, so one input item can add up to three
            // wrappers, in this order: hierarchy, values, named set. For example, an item with a
            // UniqueName, AreaItemType Values_AreaItemWrapper and Name "MySet" adds three row
            // wrappers.
            foreach (var item in data.Rows)
            {
                if (item.UniqueName != null)
                {
                    MdxItemWrapper row1 = new MdxItemWrapper();
                    // When the item carries no AreaItemType, the ?? falls back to
                    // Hierarchy_AreaItemWrapper. A Values item that also has a UniqueName keeps
                    // the Values type here and then gets a second, plain Values wrapper from the
                    // next check.
                    row1.AreaItemType = item.AreaItemType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                    row1.Caption = item.Caption;
                    row1.UniqueName = item.UniqueName;
                    row1.HierarchyUniqueName = item.HierarchyUniqueName;
                    // The origin is fixed to UserHierarchy whatever the input says.
                    row1.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;
                    row1.Filter = CreateCompositeFilter(item.CompositeFilter);
                    mdxLayoutBody.AreaWrappersRows.Add(row1);
                }
                // The Values wrapper carries only type and caption, with no UniqueName or filter.
                if (item.AreaItemType == AreaItemWrapperType.Values_AreaItemWrapper)
                {
                    MdxItemWrapper row1 = new MdxItemWrapper();
                    row1.AreaItemType = AreaItemWrapperType.Values_AreaItemWrapper;
                    row1.Caption = item.Caption;
                    mdxLayoutBody.AreaWrappersRows.Add(row1);
                }
                string strLayoutItemType = item.Name;
                // This is a lower-cased substring test, so it matches any Name containing "set"
                // anywhere, such as "SalesSet" or "SETS".
                if (!string.IsNullOrEmpty(strLayoutItemType) && strLayoutItemType.ToLower().Contains("set"))
                {
                    MdxItemWrapper row1 = new MdxItemWrapper();
                    row1.AreaItemType = AreaItemWrapperType.CalculatedNamedSet_AreaItemWrapper;
                    row1.Caption = item.Caption;
                    row1.Name = item.Name;
                    mdxLayoutBody.AreaWrappersRows.Add(row1);
                }
            }
            #endregion

            #region AreaWrappersColumns
            // Columns use exactly the same three checks and per-item ordering as rows.
            foreach (var item in data.Columns)
            {
                if (item.UniqueName != null)
                {
                    MdxItemWrapper column1 = new MdxItemWrapper();
                    column1.AreaItemType = item.AreaItemType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper; 
                    column1.Caption = item.Caption;
                    column1.UniqueName = item.UniqueName;
                    column1.HierarchyUniqueName = item.HierarchyUniqueName;
                    column1.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;
                    column1.Filter = CreateCompositeFilter(item.CompositeFilter);
                    mdxLayoutBody.AreaWrappersColumns.Add(column1);
                }
                if (item.AreaItemType == AreaItemWrapperType.Values_AreaItemWrapper)
                {
                    MdxItemWrapper column1 = new MdxItemWrapper();
                    column1.AreaItemType = AreaItemWrapperType.Values_AreaItemWrapper; 
                    column1.Caption = item.Caption;
                    mdxLayoutBody.AreaWrappersColumns.Add(column1);
                }
                string strLayoutItemType = item.Name;
                if (!string.IsNullOrEmpty(strLayoutItemType) && strLayoutItemType.ToLower().Contains("set"))
                {
                    MdxItemWrapper column1 = new MdxItemWrapper();
                    column1.AreaItemType = AreaItemWrapperType.CalculatedNamedSet_AreaItemWrapper;
                    column1.Caption = item.Caption;
                    column1.Name = item.Name;
                    mdxLayoutBody.AreaWrappersColumns.Add(column1);
                }
            }
            #endregion

            #region AreaWrappersData
            // In the data area, the item's own AreaItemType is ignored and every entry with a
            // UniqueName becomes a Measure wrapper with no hierarchy name or filter.
            foreach (var item in data.Data)
            {
                if (item.UniqueName != null)
                {
                    MdxItemWrapper measure = new MdxItemWrapper();
                    measure.AreaItemType = AreaItemWrapperType.Measure_AreaItemWrapper;
                    measure.Caption = item.Caption;
                    measure.UniqueName = item.UniqueName;
                    measure.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;
                    mdxLayoutBody.AreaWrappersData.Add(measure);
                }
                string strDataItemType = item.Name;
                // A Name containing "calculated" in any case adds a separate calculated-member
                // reference that holds only caption and name. So an item with both a UniqueName
                // and such a Name yields two wrappers.
                if (!string.IsNullOrEmpty(strDataItemType) && strDataItemType.ToLower().Contains("calculated"))
                {
                    MdxItemWrapper measure = new MdxItemWrapper();
                    measure.AreaItemType = AreaItemWrapperType.CalculatedMember_AreaItemWrapper;
                    measure.Caption = item.Caption;
                    measure.Name = item.Name;
                    mdxLayoutBody.AreaWrappersData.Add(measure);
                }
            }
            #endregion

            #region AreaWrappersFilter
            // Filters take only entries with a UniqueName. Values and named-set entries get no
            // special handling here.
            foreach (var item in data.Filters)
            {
                if (item.UniqueName != null)
                {
                    MdxItemWrapper filterWr = new MdxItemWrapper();
                    filterWr.AreaItemType = item.AreaItemType ?? AreaItemWrapperType.Hierarchy_AreaItemWrapper;
                    filterWr.Caption = item.Caption;
                    filterWr.UniqueName = item.UniqueName;
                    filterWr.HierarchyUniqueName = item.HierarchyUniqueName;
                    filterWr.HierarchyOrigin = HierarchyInfoOrigin.UserHierarchy;
                    filterWr.Filter = CreateCompositeFilter(item.CompositeFilter);
                    mdxLayoutBody.AreaWrappersFilter.Add(filterWr);
                }
            }
            #endregion

            #region CalculatedMembers
            foreach (var item in data.CalculatedMembers)
            {
                // Entries without a Name are skipped entirely.
                if (item.Name != null)
                {
                    MdxItemWrapper cm = new MdxItemWrapper();
                    cm.AreaItemType = AreaItemWrapperType.CalculatedMember_AreaItemWrapper;
                    cm.Name = item.Name;
                    cm.Expression = item.Expression;
                    cm.FormatString = item.FormatString;
                    // The colour is copied channel by channel (A, R, G, B). BackColor and
                    // ForeColor are read with no null check, so a named entry must supply both.
                    var backColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color();
                    backColor.A = item.BackColor.A;
                    backColor.R = item.BackColor.R;
                    backColor.G = item.BackColor.G;
                    backColor.B = item.BackColor.B;
                    cm.BackColor = backColor;

                    var foreColor = new Lanvafen.Olap.Common.Utilities.ColorBrush.Color();
                    foreColor.A = item.ForeColor.A;
                    foreColor.R = item.ForeColor.R;
                    foreColor.G = item.ForeColor.G;
                    foreColor.B = item.ForeColor.B;
                    cm.ForeColor = foreColor;
                    mdxLayoutBody.CalculatedMembers.Add(cm);
                }
            }
            #endregion

            #region CalculatedNamedSets
            // Named sets keep only the name and the MDX expression. Caption and colours are not
            // set.
            foreach (var item in data.CalculatedNamedSets)
            {
                if (item.Name != null)
                {
                    MdxItemWrapper cns = new MdxItemWrapper();
                    cns.AreaItemType = AreaItemWrapperType.CalculatedNamedSet_AreaItemWrapper;
                    cns.Name = item.Name;
                    cns.Expression = item.Expression;
                    mdxLayoutBody.CalculatedNamedSets.Add(cns);
                }
            }
            #endregion

            #region CustomCellsConditions
            // Null entries are skipped, and each remaining entry contributes the string read from
            // its Value member.
            foreach (var item in data.CustomCellsConditions)
            {
                if (item != null)
                {
                    mdxLayoutBody.CustomCellsConditions.Add(item.Value);
                }
            }
            #endregion

            // The body is returned with its query still empty. Callers should not expect MDXQuery
            // to be set by this method.
            return mdxLayoutBody;
        }
    }
}
