/*
 * Supplies parameters, slicer items and sub-select data to pivot editor code. The two dummy
 * providers are singletons holding empty collections. SubSelectProvider wraps a sub-cube MDX
 * string and parses it on demand.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Lanvafen.Olap.Core.PivotEditor;
    using Lanvafen.Olap.Mdx;
    using Lanvafen.Olap.Mdx.Compiler;

    internal class DummyParamsProvider : IParamsProvider
    {
        /// <summary>
        /// One dictionary per instance, and Params returns it directly, so anything a caller adds
        /// is seen by every user of the shared Instance.
        /// </summary>
        private readonly IDictionary<string, string> _params = new Dictionary<string, string>();

        private DummyParamsProvider()
        {
        }

        #region Implementation of IParamsProvider

        public static IParamsProvider Instance = new DummyParamsProvider();

        public IDictionary<string, string> Params
        {
            get { return _params; }
        }

        #endregion
    }

    internal class DummySlicerProvider : ISlicerProvider
    {
        private readonly ICollection<MdxSliceItem> _slicer = new Collection<MdxSliceItem>();

        private DummySlicerProvider()
        {
        }

        #region Implementation of ISlicerProvider

        public static ISlicerProvider Instance = new DummySlicerProvider();

        public ICollection<MdxSliceItem> Slicer
        {
            get { return _slicer; }
        }

        #endregion
    }
    public class SubSelectProvider : ISubSelectProvider
    {
        private readonly string _templateSubcube;

        public SubSelectProvider(string templateSubcube)
        {
            _templateSubcube = templateSubcube;
        }

        #region Implementation of ISubSelectProvider

        public MdxSelectStatement GetCubSelect()
        {
            var mdx = SubCubeString;
            // A null, empty or whitespace template means no sub-cube, so nothing is parsed.
            if (string.IsNullOrWhiteSpace(mdx)) return null;
            using (var provider = MdxDomProvider.CreateProvider())
            {
                // Parses on every call rather than caching. The as cast yields null when the text
                // parses to something other than a SELECT, and the using block disposes the
                // provider after parsing.
                return provider.ParseMdx(mdx) as MdxSelectStatement;
            }
        }

        public string SubCubeString
        {
            get { return _templateSubcube; }
        }

        #endregion
    }
}
