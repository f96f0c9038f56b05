/*
 * An area item over one level, holding the unique names of the level and of its hierarchy; the
 * hierarchy name is what GetHierarchyUniqueName returns.
 */
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Wrappers
{
    public class Level_AreaItemWrapper : Filtered_AreaItemWrapper
    {
        public Level_AreaItemWrapper()
        {
        }

        public Level_AreaItemWrapper(LevelInfo levelInfo)
        {
            UniqueName = levelInfo.UniqueName;
            HierarchyUniqueName = levelInfo.ParentHirerachyId;
            Caption = levelInfo.Caption;
        }

        public string UniqueName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public override string GetHierarchyUniqueName()
        {
            return HierarchyUniqueName;
        }

        /// <summary>
        /// Finds the hierarchy first, then the level inside it; if either is missing the result is
        /// null and SyncCaption keeps the old Caption.
        /// </summary>
        protected override InfoBase FindInfo(CubeDefInfo cube)
        {
            var hierarchy = cube.GetHierarchy(HierarchyUniqueName);
            return hierarchy != null ? hierarchy.GetLevel(UniqueName) : null;
        }
    }
}
