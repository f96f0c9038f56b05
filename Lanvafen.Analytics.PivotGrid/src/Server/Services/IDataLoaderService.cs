using System.ServiceModel;

namespace Lanvafen.Analytics.PivotGrid.Server.Services
{
    /// <summary>
    /// The service contract that the client controls call (their DataLoaderServiceReference):
    /// an OLAP action named by schemaType with its XML schema, and the download of an exported
    /// file by its key. Its actions are http://tempuri.org/IDataLoaderService/....
    /// </summary>
    [ServiceContract]
    public interface IDataLoaderService
    {
        [OperationContract]
        string PerformOlapServiceAction(string schemaType, string schema);

        [OperationContract]
        byte[] DownloadFile(string guid);
    }
}
