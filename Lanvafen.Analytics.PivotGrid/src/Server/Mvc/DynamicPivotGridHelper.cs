/*
 * Turns DynamicPivotGridPage objects into JavaScript object-literal text by filling string.Format
 * templates; the keys are unquoted, so the result is not strict JSON. GetPages and GetPage render
 * each page through the same nine-slot template. They call GetLayout, GetCalculatedMembers,
 * GetCalculatedNamedSets and GetQueryDesignerSetting for the nested parts, and GetLayout calls
 * GetItems once for each area of the page's Fields. The list builders append one entry per
 * element, each ending in ", ", and then cut the last separator. Strings pass through EncodeString
 * before they go inside double quotes, and booleans are lowercased to true/false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public static class DynamicPivotGridHelper
    {
        public static string GetPages(IList<DynamicPivotGridPage> allPages)
        {
            // Doubled braces are literal braces in a format string, so "{{ id:" emits "{ id:".
            // Slot 3 takes the raw int. Slots 5 and 6 sit inside [ ], so the calculated lists
            // render as arrays even when they are empty.
            var renderPageTemplate = new StringBuilder()
                .AppendLine("{{ id: \"{0}\",")
                .AppendLine("cubeName: \"{1}\",")
                .AppendLine("autoExecuteMdxQuery: {2},")
                .AppendLine("placementLayoutModeQueryDesigner: {3},")
                .AppendLine("layout: {4},")
                .AppendLine("calculatedMembers: [ {5} ],")
                .AppendLine("calculatedNamedSets: [ {6} ],")
                .AppendLine("showMetadataAndQueryDesigner: {7},")
                .Append("queryDesignerSetting: {8} }}, ");

            var builder = new StringBuilder();
            foreach (var page in allPages)
            {
                // The template is turned into a string on every pass. Each page's text ends with
                // ", ", so pages can simply be concatenated. Booleans go through
                // ToString().ToLower(), so true becomes "True" and then "true", which is a valid
                // JavaScript literal.
                builder.AppendFormat(renderPageTemplate.ToString(),
                    EncodeString(page.Id),
                    EncodeString(page.CubeName),
                    page.AutoExecuteMdxQuery.ToString().ToLower(),
                    page.PlacementLayoutModeQueryDesigner,
                    GetLayout(page),
                    GetCalculatedMembers(page.CalculatedMembers),
                    GetCalculatedNamedSets(page.CalculatedNamedSets),
                    page.ShowMetadataAndQueryDesigner.ToString().ToLower(),
                    GetQueryDesignerSetting(page.QueryDesignerSettings));
            }

            // Removes only the trailing ", " of the last page, so the text that is left ends with "}".
            const string closeQuote = ", ";
            // With no pages nothing is removed and an empty string is returned. With one page the
            // result is a single object with no separator.
            return allPages.Count > 0 ? builder.ToString().Remove(builder.Length - closeQuote.Length) : builder.ToString();
        }

        /// <summary>
        /// Renders the same fields as GetPages for a single page. Its template ends with a line
        /// break instead of ", ", so no trimming is needed.
        /// </summary>
        public static string GetPage(DynamicPivotGridPage page)
        {
            var renderPageTemplate = new StringBuilder()
                .AppendLine("{{ id: \"{0}\",")
                .AppendLine("cubeName: \"{1}\",")
                .AppendLine("autoExecuteMdxQuery: {2},")
                .AppendLine("placementLayoutModeQueryDesigner: {3},")
                .AppendLine("layout: {4},")
                .AppendLine("calculatedMembers: [ {5} ],")
                .AppendLine("calculatedNamedSets: [ {6} ],")
                .AppendLine("showMetadataAndQueryDesigner: {7},")
                .AppendLine("queryDesignerSetting: {8} }}");

            var builder = new StringBuilder();
            builder.AppendFormat(renderPageTemplate.ToString(),
                    EncodeString(page.Id),
                    EncodeString(page.CubeName),
                    page.AutoExecuteMdxQuery.ToString().ToLower(),
                    page.PlacementLayoutModeQueryDesigner,
                    GetLayout(page),
                    GetCalculatedMembers(page.CalculatedMembers),
                    GetCalculatedNamedSets(page.CalculatedNamedSets),
                    page.ShowMetadataAndQueryDesigner.ToString().ToLower(),
                    GetQueryDesignerSetting(page.QueryDesignerSettings));
            
            return builder.ToString();
        }

        /// <summary>
        /// Escapes the value for use inside a JavaScript string literal, so quotes or backslashes
        /// in ids, captions or expressions cannot end the surrounding "..." early.
        /// </summary>
        private static string EncodeString(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }

        private static string GetQueryDesignerSetting(DynamicPivotGridQueryDesignerSettings settings)
        {
            // With default settings the output is { generateCustomCalculated: false,
            // hideEmptyColumns: true, hideEmptyRows: true, includeAllMembers: false,
            // includeCustomCalculationsInDrillDown: false, subsetCount: 0, useVisualTotals: true
            // }.
            const string template = "{{ generateCustomCalculated: {0}, hideEmptyColumns: {1}, hideEmptyRows: {2}, includeAllMembers: {3}, includeCustomCalculationsInDrillDown: {4}, subsetCount: {5}, useVisualTotals: {6} }}";
            var builder = new StringBuilder();
            builder.AppendFormat(template,
                settings.GenerateCustomCalculated.ToString().ToLower(),
                settings.HideEmptyColumns.ToString().ToLower(),
                settings.HideEmptyRows.ToString().ToLower(),
                settings.IncludeAllMembers.ToString().ToLower(),
                settings.IncludeCustomCalculationsInDrillDown.ToString().ToLower(),
                settings.SubsetCount,
                settings.UseVisualTotals.ToString().ToLower());
            return builder.ToString();
        }

        private static string GetLayout(DynamicPivotGridPage page)
        {
            // Each area is filtered out of page.Fields separately, so an item appears only in the
            // array that matches its Area. An area with no items renders as "[  ]".
            var renderLayoutTemplate = new StringBuilder()
                .AppendLine("{{ columns: [ {0} ],")
                .AppendLine("rows: [ {1} ],")
                .AppendLine("filters: [ {2} ],")
                .Append("data: [ {3} ] }}");

            var builder = new StringBuilder();
            builder.AppendFormat(renderLayoutTemplate.ToString(),
                GetItems(page.Fields.GetColumns()),
                GetItems(page.Fields.GetRows()),
                GetItems(page.Fields.GetFilters()),
                GetItems(page.Fields.GetData()));
            return builder.ToString();
        }


        private static string GetItems(IList<DynamicPivotGridLayoutItem> items)
        {
            var builder = new StringBuilder();
            foreach (var item in items)
            {
                string layoutType = item.Type.ToString();
                // Lowercases only the first letter of the enum name, so CalculatedNamedSet becomes
                // calculatedNamedSet. That string is both the type value sent out and the key the
                // switch below matches on.
                layoutType = Char.ToLower(layoutType[0]) + layoutType.Substring(1);
                string layoutTypeForSerwer = layoutType;
                // Named sets, calculated named sets and calculated members are identified by
                // Caption, emitted as name. Hierarchies, levels, measures and KPI items are
                // identified by UniqueName. Values carries only its type. Any other type appends
                // nothing.
                switch (layoutType)
                {
                    case "namedSet":
                    case "calculatedNamedSet":
                    case "calculatedMember":
                        builder.Append(GetItemWithCaption(layoutTypeForSerwer, item.Caption));
                        break;
                    case "hierarchy":
                    case "level":
                    case "measure":
                    case "kpiItem":
                        builder.Append(GetItemWithUniqueName(layoutTypeForSerwer, item.UniqueName));
                        break;
                    case "values":
                        builder.Append(GetItem(layoutTypeForSerwer));
                        break;
                }
            }

            const string closeQuote = ", ";
            // Uses the same trailing-separator trim as GetPages. It relies on the builder holding
            // at least one entry ending in ", " whenever items is non-empty.
            return items.Count > 0 ? builder.ToString().Remove(builder.Length - closeQuote.Length) : builder.ToString();
        }

        private static string GetItem(string type)
        {
            return string.Format("{{ type: \"{0}\" }}, ", EncodeString(type));
        }

        private static string GetItemWithCaption(string type, string caption)
        {
            return string.Format("{{ type: \"{0}\", name: \"{1}\" }}, ", EncodeString(type), EncodeString(caption));
        }

        private static string GetItemWithUniqueName(string type, string uniqueName)
        {
            return string.Format("{{ type: \"{0}\", uniqueName: \"{1}\" }}, ", EncodeString(type), EncodeString(uniqueName));
        }

        private static string GetCalculatedMembers(IList<DynamicPivotGridCustomCalculatedItem> items)
        {
            // Each calculated member carries its expression text and two colors, which GetColor
            // renders as nested objects.
            const string template = "{{ name: \"{0}\", expression: \"{1}\", foreColor: {2}, backColor: {3} }}, ";
            var builder = new StringBuilder();
            foreach (var item in items)
            {
                builder.AppendFormat(template, EncodeString(item.Caption), EncodeString(item.Expression), GetColor(item.ForeColor), GetColor(item.BackColor));
            }

            const string closeQuote = ", ";
            return items.Count > 0 ? builder.ToString().Remove(builder.Length - closeQuote.Length) : builder.ToString();
        }

        private static string GetColor(Color color)
        {
            // Channels are bytes from 0 to 255, so Color.Red renders as { A: 255, R: 255, G: 0, B:
            // 0 }.
            return string.Format("{{ A: {0}, R: {1}, G: {2}, B: {3} }}", color.A, color.R, color.G, color.B);
        }

        private static string GetCalculatedNamedSets(IList<DynamicPivotGridCustomCalculatedItem> items)
        {
            // Same shape as a calculated member, without the color fields.
            const string template = "{{ name: \"{0}\", expression: \"{1}\" }}, ";
            var builder = new StringBuilder();
            foreach (var item in items)
            {
                builder.AppendFormat(template, EncodeString(item.Caption), EncodeString(item.Expression));
            }

            const string closeQuote = ", ";
            return items.Count > 0 ? builder.ToString().Remove(builder.Length - closeQuote.Length) : builder.ToString();
        }
    }
}
