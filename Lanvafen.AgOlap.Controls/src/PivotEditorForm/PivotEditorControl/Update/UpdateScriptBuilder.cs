/*
 * Turns a list of UpdateClause entries into the text of an MDX "UPDATE CUBE <name> SET" statement.
 * With no template, each entry becomes "tuple=value", and GetFullTuple adds the slicer members to
 * the tuple. With a template, UpdateScriptParser produces one text for each entry and the texts
 * are joined with commas. Passing isOnlyEntry as true leaves out the header, so only the
 * assignments come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.Olap.Core.PivotEditor;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Mdx.Compiler;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update
{
    /// <summary>
    /// Формирует содержимое запроса для выполнения обновления данных.
    /// </summary>
    internal sealed class UpdateScriptBuilder
    {
        private readonly string _cubeName;
        private readonly ISlicerProvider _slicerProvider;
        private readonly IParamsProvider _paramsProvider;
        private readonly List<UpdateClause> _entries = new List<UpdateClause>();
        
        /// <summary>
        /// Copies the entries into the builder's own list, so later changes to the caller's
        /// sequence do not affect it; a null sequence throws ArgumentNullException.
        /// </summary>
        private UpdateScriptBuilder(IEnumerable<UpdateClause> updateEntries)
        {
            if (updateEntries == null)
            {
                throw new ArgumentNullException("updateEntries");
            }

            this._entries.AddRange(updateEntries);
        }

        public UpdateScriptBuilder(string cubeName, ISlicerProvider slicerProvider, IParamsProvider paramsProvider, IEnumerable<UpdateClause> updateEntries, string templateScriptUpdate)
            : this(updateEntries)
        {
            this.TemplateScriptUpdate = templateScriptUpdate;
            this._cubeName = cubeName;
            this._slicerProvider = slicerProvider;
            this._paramsProvider = paramsProvider;
        }

        /// <summary>
        /// This constructor leaves the template and both providers null, so GenerateScript takes
        /// the plain path and GetFullTuple returns each clause's TupleString unchanged.
        /// </summary>
        public UpdateScriptBuilder(string cubeName)
        {
            this._cubeName = cubeName;
        }

        private string TemplateScriptUpdate
        {
            get;
            set;
        }

        public void AddClause(UpdateClause clause)
        {
            this._entries.Add(clause);
        }

        public string GenerateScript(bool isOnlyEntry)
        {
            // The cube name is checked before the entry count, so a blank name throws even when
            // there is nothing to update.
            if (String.IsNullOrWhiteSpace(this._cubeName))
            {
                throw new InvalidOperationException("CubeName must not be empty.");
            }

            // With no entries, null is returned rather than a header with no assignments.
            if (this._entries.Count == 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            if (!isOnlyEntry)
            {
                sb.Append("UPDATE CUBE ");
                sb.Append(this._cubeName);
                sb.AppendLine(" SET");
            }
            
            if (String.IsNullOrWhiteSpace(this.TemplateScriptUpdate))
            {
                for (int i = 0; i < this._entries.Count; i++)
                {
                    // The comma goes before every entry except the first, and each assignment ends
                    // with a line break.
                    if (i > 0)
                    {
                        sb.Append(',');
                    }

                    var entry = this._entries[i];
                    sb.Append(this.GetFullTuple(entry));
                    sb.Append('=');

                    // The value is trimmed only for the emptiness test, so a value that is all
                    // whitespace becomes NULL.
                    string value = entry.NewValue.Trim();
                    if (String.IsNullOrEmpty(value))
                    {
                        sb.Append("NULL");
                    }
                    else
                    {
                        // The untrimmed value is written with every comma replaced by a dot; for
                        // example, "1,5" becomes 1.5.
                        sb.Append(entry.NewValue.Replace(",", "."));
                    }

                    sb.AppendLine();
                }
            }

            if (!String.IsNullOrWhiteSpace(this.TemplateScriptUpdate))
            {
                // On the template path both providers are read, so a template needs a params
                // provider and a slicer provider; the text built in sb is not used here.
                IEnumerable<String> scripts = UpdateScriptParser.GetUpdateScripts(this._cubeName, this.TemplateScriptUpdate, this._entries, this._paramsProvider.Params, this._slicerProvider.Slicer);
                
                var cmd = new StringBuilder();
                if (!isOnlyEntry)
                {
                    cmd.Append("UPDATE CUBE ");
                    cmd.Append(this._cubeName);
                    cmd.AppendLine(" SET ");
                }

                bool first = true;
                // Each script from the parser goes on its own line, and every script except the
                // first is preceded by a comma.
                foreach (var item in scripts)
                {
                    if (!first)
                    {
                        cmd.Append(",");
                    }

                    cmd.AppendLine(item);
                    first = false;
                }

                return cmd.ToString();
            }
            else
            {
                return sb.ToString();
            }
        }

        private string GetFullTuple(UpdateClause clause)
        {
            // With no slicer provider or an empty slicer, the clause's own tuple text is used as
            // it is.
            if (this._slicerProvider == null || !this._slicerProvider.Slicer.Any())
            {
                return clause.TupleString;
            }
            else
            {
                // Builds a new tuple from the clause members followed by one member reference for
                // each slicer item with a non-blank unique name; for example, two clause members
                // and one such slicer item give a tuple of three members.
                var tuple = new MdxTupleExpression();
                foreach (MdxExpression member in clause.Tuple.Members)
                {
                    tuple.Members.Add(member);
                }
                foreach (MdxSliceItem item in this._slicerProvider.Slicer)
                {
                    if (!String.IsNullOrWhiteSpace(item.MemberUniqueName))
	                {
                        tuple.Members.Add(new MdxObjectReferenceExpression(item.MemberUniqueName, item.MemberCaption, MdxObjectReferenceKind.Member));
	                }
                }

                // The tuple is rendered back to MDX text with default generator options, and the
                // provider is disposed when done.
                using (MdxDomProvider generator = MdxDomProvider.CreateProvider())
                {
                    var sb = new StringBuilder();
                    generator.GenerateMdxFromDom(tuple, sb, new MdxGeneratorOptions());
                    return sb.ToString();
                }
            }
        }
    }
}
