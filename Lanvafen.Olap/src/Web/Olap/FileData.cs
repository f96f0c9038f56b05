using System;

namespace Lanvafen.Web.Olap
{
    /// <summary>
    /// A file kept for download. Its content lives for the timeout it was given; the entry itself
    /// lives as long again, so that a late download gets the error message instead of an unknown
    /// key.
    /// </summary>
    public class FileData
    {
        private readonly DateTime _created = DateTime.Now;
        private readonly TimeSpan _contentAliveTimeout;
        private readonly string _errorMessage;
        private byte[] _content;

        public FileData(string fileName, byte[] content, TimeSpan contentAliveTimeout, string errorMessage)
        {
            FileName = fileName;
            _content = content;
            _contentAliveTimeout = contentAliveTimeout;
            _errorMessage = errorMessage;
        }

        public string FileName { get; private set; }

        /// <summary>
        /// Throws with the error message once the content has been dropped.
        /// </summary>
        public byte[] Content
        {
            get
            {
                if (_content == null)
                    throw new InvalidOperationException(_errorMessage);
                return _content;
            }
        }

        public bool IsContentAlive
        {
            get { return DateTime.Now - _created < _contentAliveTimeout; }
        }

        public bool IsAlive
        {
            get { return DateTime.Now - _created < _contentAliveTimeout + _contentAliveTimeout; }
        }

        public void CleanData()
        {
            _content = null;
        }
    }
}
