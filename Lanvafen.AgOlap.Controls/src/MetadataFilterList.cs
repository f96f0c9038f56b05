using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Unique names of the cube's objects (dimensions, hierarchies, levels, measures, KPIs, named
    /// sets) that the cube browser leaves out, together with what lies under them. The browser
    /// reads the list whenever it builds its tree.
    /// </summary>
    public class MetadataFilterList : List<string>
    {
        public void ClearMetadataFilters()
        {
            Clear();
        }
    }
}
