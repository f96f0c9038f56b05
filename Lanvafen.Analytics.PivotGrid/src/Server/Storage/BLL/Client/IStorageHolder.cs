/*
 * Lets an object hand back the storage description entry it holds.
 */
using DataAccess = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
    public interface IStorageHolder
    {
        DataAccess.DescriptionStorageItem GetStorageEntry();
    }
}
