/*
 * Expands a template update script once for each UpdateClause by replacing "<%name%>"
 * placeholders. For each entry, ParseHierarchies first fills in newValue, oldValue and names from
 * the entry's tuple dictionary. ParseVariables then fills in names from the parameters and after
 * that from the slicer's hierarchy-to-member pairs. A placeholder that no pass resolves stays in
 * the text as written. Each result begins with a line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lanvafen.Olap.Core.PivotEditor;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update
{
    internal static class UpdateScriptParser
    {
        public static IEnumerable<String> GetUpdateScripts(string cubeName, string updeteScript, IEnumerable<UpdateClause> entries, IDictionary<string, string> parameters, ICollection<MdxSliceItem> slices)
        {
            string emptyCmd = String.Empty;
            List<string> cmdColloctor = new List<String>();
            bool first = true;
            foreach (var entry in entries)
            {
                string cmd = Environment.NewLine;
                // Commas are added here only when the template is empty; in that case every entry
                // after the first yields a line break and a comma.
                if (!first && String.IsNullOrEmpty(updeteScript))
                {
                    cmd += ',';
                }

                string updScript = updeteScript;
                var oldValue = entry.OldValue;
                // Commas in the new value become dots before it reaches the template, which gives
                // numbers a dot as the decimal separator.
                ParseHierarchies(ref updScript, entry.TupleDictionary, entry.NewValue.Replace(",", "."), oldValue);
                ParseVariables(ref updScript, parameters);
                var sliceVars = new Dictionary<String, String>();
                foreach (var slice in slices)
                {
                    // Only the first slice for each hierarchy is kept, and slices with no
                    // hierarchy name are ignored.
                    if (!String.IsNullOrEmpty(slice.HierarchyUniqueName) && !sliceVars.ContainsKey(slice.HierarchyUniqueName))
                    {
                        sliceVars.Add(slice.HierarchyUniqueName, slice.MemberUniqueName);
                    }
                }
                // Slices are applied last, so a name found in both the parameters and the slicer
                // gets the parameter value.
                ParseVariables(ref updScript, sliceVars);
                cmd += updScript;
                cmdColloctor.Add(cmd);
                first = false;
            }

            // An empty template adds one empty string at the end of the results.
            if (String.IsNullOrEmpty(updeteScript))
            {
                cmdColloctor.Add(emptyCmd);
            }

            return cmdColloctor;
        }

        public static void ParseHierarchies(ref String script, IDictionary<string, string> dr, object newValue, object oldValue)
        {
            // Matches "<%" followed by one or more characters other than %, < and >, then "%>";
            // group 1 is the name exactly as written, so "<% newValue %>" does not count as
            // newValue.
            Regex param = new Regex(@"<%([^%<>]+)%>");
            Match item = param.Match(script);

            StringBuilder newScript = new StringBuilder();
            int position = 0;
            while (item.Success)
            {
                Group paramName = item.Groups[1];
                Capture paramValue = item.Captures[0];
                // Copies the text between the end of the last match and the start of this one.
                newScript.Append(script.Substring(position, paramValue.Index - position));
                string paramField = paramName.ToString();
                string val = null;
                if (paramField == "newValue" || paramField == "oldValue")
                {
                    if (paramField == "newValue")
                    {
                        // A blank new value becomes NULL; any other value has its commas turned
                        // into dots, so "1,25" becomes 1.25.
                        if (String.IsNullOrWhiteSpace(newValue.ToString()))
                            newValue = "NULL";
                        val = newValue.ToString().Replace(',', '.');
                    }
                    if (paramField == "oldValue")
                    {
                        // A null old value, a DBNull old value or an empty string all become NULL.
                        if ((oldValue != null) && (!Convert.IsDBNull(oldValue)) && (!String.Empty.Equals(oldValue)))
                        {
                            val = Convert.ToString(oldValue).Replace(',', '.');
                        }
                        else
                        {
                            val = "NULL";
                        }
                    }
                }
                else
                {
                    // Other names are looked up in the tuple dictionary by exact key; the first
                    // match wins.
                    foreach (var kvt in dr)
                    {
                        if (kvt.Key == paramField)
                        {
                            val = kvt.Value;
                            break;
                        }
                    }
                }

                // An unresolved placeholder is written back as it was, so a later ParseVariables
                // pass can still fill it.
                newScript.Append(val ?? paramValue.Value);
                position = paramValue.Index + paramValue.Length;
                item = item.NextMatch();
            }
            // Appends the text after the last match, or the whole script if nothing matched.
            newScript.Append(script.Substring(position, script.Length - position));
            script = newScript.ToString();
        }

        public static void ParseVariables(ref String script, IDictionary<string, string> dr)
        {
            Regex param = new Regex(@"<%([^%<>]+)%>");
            Match item = param.Match(script);

            StringBuilder newScript = new StringBuilder();
            int position = 0;
            while (item.Success)
            {
                Group paramName = item.Groups[1];
                Capture paramValue = item.Captures[0];
                newScript.Append(script.Substring(position, paramValue.Index - position));

                var name = paramName.ToString();
                // The value is null when no key matches or when the stored value is null, and in
                // both cases the placeholder is kept.
                var val = dr.Where(mi => mi.Key == name).Select(mi => mi.Value).FirstOrDefault();
                newScript.Append(val ?? paramValue.Value);
                position = paramValue.Index + paramValue.Length;
                item = item.NextMatch();
            }
            newScript.Append(script.Substring(position, script.Length - position));
            script = newScript.ToString();
        }
    }
}
