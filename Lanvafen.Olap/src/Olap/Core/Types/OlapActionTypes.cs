/*
 * Action kinds numbered 0 to 6; an unset field reads as GetMetadata.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum OlapActionTypes
    {
        GetMetadata,
        ExecuteQuery,
        ExportExcel,
        StorageAction,
        LoadActions,
        ProcessCubeAction,
        CheckConnectionString
    }
}
