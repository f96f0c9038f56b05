/*
 * Abstracts storage of description items: listing them by a filter key, fetching the stored item
 * for a given description entry, and saving or deleting an item.
 */
using System.Collections.Generic;
using DataAccess = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Server;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage
{
    public interface IStorageProvider
    {
        IEnumerable<DataAccess.DescriptionStorageItem> GetDescriptionItems(string filterKey);
        DataAccess.DescriptionStorageItem GetItem(DataAccess.DescriptionStorageItem descriptionEntry);
        void Save(DataAccess.DescriptionStorageItem item);
        void Delete(DataAccess.DescriptionStorageItem item);
    }
}
