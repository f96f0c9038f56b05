/*
 * Names the operations a storage request can ask for; GetFolders and SaveFolder share the values
 * of LoadFolderStructure and SaveFolderStructure.
 */
namespace Lanvafen.Olap.Core.Storage
{
    public enum StorageActionTypes
    {
        Save,
        Load,
        Import,
        Export,
        GetList,
        Clear,
        Delete,
        Hide,
        HideAll,
        DeleteFolder,
        SaveFolderStructure,
        LoadFolderStructure,
        MoveFileToFolder,
        GetFolders = LoadFolderStructure,
        SaveFolder = SaveFolderStructure
    }
}
