/*
 * Provides a cube select statement and the text of its sub-cube.
 */
using Lanvafen.Olap.Mdx;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    public interface ISubSelectProvider
    {
        MdxSelectStatement GetCubSelect();
        string SubCubeString { get; }
    }
}
