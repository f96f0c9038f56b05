using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A stored layout (one page of a report): the cube, the area items, the calculations and the
    /// designer settings from which its query is built.
    /// </summary>
    public class MdxLayoutWrapper : IDisposable
    {
        public MdxLayoutWrapper()
        {
            DesignerSetting = new MDXDesignerSettingWrapper();
            Rows = new List<AreaItemWrapper>();
            Columns = new List<AreaItemWrapper>();
            Data = new List<AreaItemWrapper>();
            Filters = new List<AreaItemWrapper>();
            CalculatedMembers = new List<CalcMemberInfo>();
            CalculatedNamedSets = new List<CalculatedNamedSetInfo>();
            CustomCellsConditions = new List<string>();
        }

        public Guid Id { get; set; }

        public string LayoutName { get; set; }

        public string CubeName { get; set; }

        public string SubCubeGlobal { get; set; }

        public string MDXQuery { get; set; }

        public string MDXQueryState { get; set; }

        public MDXDesignerSettingWrapper DesignerSetting { get; set; }

        public List<AreaItemWrapper> Rows { get; set; }

        public List<AreaItemWrapper> Columns { get; set; }

        public List<AreaItemWrapper> Data { get; set; }

        public List<AreaItemWrapper> Filters { get; set; }

        public List<CalcMemberInfo> CalculatedMembers { get; set; }

        public List<CalculatedNamedSetInfo> CalculatedNamedSets { get; set; }

        public List<string> CustomCellsConditions { get; set; }

        public string HeaderXamlTextGrid { get; set; }

        public string FooterXamlTextGrid { get; set; }

        /// <summary>
        /// Drops the lists, which can be large, once the layout has been used.
        /// </summary>
        public void Dispose()
        {
            Rows = Columns = Data = Filters = null;
            CalculatedMembers = null;
            CalculatedNamedSets = null;
            CustomCellsConditions = null;
        }
    }
}
