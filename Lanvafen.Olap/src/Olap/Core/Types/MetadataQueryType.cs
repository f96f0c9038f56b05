/*
 * Metadata request kinds numbered 0 to 13; LevelPropeties is an alias, so it equals
 * GetCubeMetadata_AllMembers, value 2, and adds no new kind.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum MetadataQueryType
    {
        GetCubes,
        GetCubeMetadata,
        GetCubeMetadata_AllMembers,
        GetDimensions,
        GetDimension,
        GetHierarchies,
        GetHierarchy,
        GetLevels,
        GetLevelProperties,
        GetMeasures,
        GetMeasureGroups,
        GetKPIs,
        Full,
        AllWithoutNamedSets,
        LevelPropeties = GetCubeMetadata_AllMembers
    }
}
