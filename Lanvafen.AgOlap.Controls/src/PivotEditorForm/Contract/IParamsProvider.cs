/*
 * Exposes a map of string parameters, keyed by name.
 */
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    public interface IParamsProvider
    {
        IDictionary<string, string> Params { get; }
    }
}
