/*
 * Gives the client through which OLAP service actions are sent.
 */
namespace Lanvafen.Olap.Core.Interfaces
{
    public interface IOlapDataServiceClientProvider
    {
        IOlapDataLoaderServiceClient GetLoaderService();
    }
}
