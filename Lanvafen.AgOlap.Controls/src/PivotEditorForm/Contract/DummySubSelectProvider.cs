/*
 * Null-object sub-select provider with one shared instance, reachable only through Instance
 * because the constructor is private; its sub-cube string and select statement are both null.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    using Lanvafen.Olap.Mdx;

    internal class DummySubSelectProvider : ISubSelectProvider
    {
        private DummySubSelectProvider()
        {
        }

        #region Implementation of ISubSelectProvider

        public string SubCubeString
        {
            get { return null; }
        }

        public MdxSelectStatement GetCubSelect()
        {
            return null;
        }

        #endregion

        public static readonly ISubSelectProvider Instance = new DummySubSelectProvider();
    }
}
