using System;

namespace Lanvafen.Web.Olap
{
    /// <summary>
    /// Keeps a file for a while and gives the link that downloads it.
    /// </summary>
    public interface IFileDownloadService
    {
        string GetDownloadLink(string fileName, Byte[] content, TimeSpan contentAliveTimeout, string errorMessage);
    }
}
