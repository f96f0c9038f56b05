/*
 * Forwards each download request, with its own link builder, to the storage, which keeps all
 * state.
 */
using System;

namespace Lanvafen.Web.Olap
{
    public class FileDownloadService : IFileDownloadService
    {
        private readonly FileDownloadServiceStorage _storage;
        private readonly IDownloadLinkBuilder _uriBuilder;

        public FileDownloadService(FileDownloadServiceStorage storage, IDownloadLinkBuilder uriBuilder)
        {
            _storage = storage;
            _uriBuilder = uriBuilder;
        }
        
        public string GetDownloadLink(string fileName, Byte[] content, TimeSpan contentAliveTimeout, string errorMessage)
        {
            // Storage registers the content under a new GUID and the builder turns that key into
            // the returned link.
            return _storage.GetDownloadLink(_uriBuilder, fileName, content, contentAliveTimeout, errorMessage);
        }
    }
}
