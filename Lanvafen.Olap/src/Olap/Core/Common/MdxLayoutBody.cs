/*
 * Carries a saved layout's settings as plain settable properties, with nothing in the class
 * checking or linking them. The constructor fills in only one list, and Dispose sets every list
 * back to null, so code reading a body has to allow for null lists both before they are assigned
 * and after disposal.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The JSON form of a layout: MdxLayoutWrapper's fields, with the area items and calculations
    /// as flat MdxItemWrappers.
    /// </summary>
    public class MdxLayoutBody : IDisposable
    {
        public MdxLayoutBody()
        {
            // Only this list starts out empty rather than null; the four area lists and the two
            // calculation lists stay null until something assigns them.
            CustomCellsConditions = new List<string>();
        }

        public string CubeName { get; set; }

        public string SubCubeGlobal { get; set; }

        public string MDXQuery { get; set; }

        public string MDXQueryState { get; set; }

        public MDXDesignerSettingWrapper DesignerSetting { get; set; }

        public List<MdxItemWrapper> AreaWrappersRows { get; set; }

        public List<MdxItemWrapper> AreaWrappersColumns { get; set; }

        public List<MdxItemWrapper> AreaWrappersData { get; set; }

        public List<MdxItemWrapper> AreaWrappersFilter { get; set; }

        public List<MdxItemWrapper> CalculatedMembers { get; set; }

        public List<MdxItemWrapper> CalculatedNamedSets { get; set; }

        public List<string> CustomCellsConditions { get; set; }

        public string HeaderXamlTextGrid { get; set; }

        public string FooterXamlTextGrid { get; set; }

        /// <summary>
        /// Drops the lists once the layout has been used.
        /// </summary>
        public void Dispose()
        {
            // After this call every list property is null, including CustomCellsConditions. The
            // string properties and DesignerSetting keep their values.
            AreaWrappersRows = AreaWrappersColumns = AreaWrappersData = AreaWrappersFilter = null;
            CalculatedMembers = CalculatedNamedSets = null;
            CustomCellsConditions = null;
        }
    }
}
