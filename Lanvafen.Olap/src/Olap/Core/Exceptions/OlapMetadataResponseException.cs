using System;

namespace Lanvafen.Olap.Core.Exceptions
{
    /// <summary>
    /// The metadata that was asked for does not exist (an unknown cube, dimension or hierarchy).
    /// </summary>
    public class OlapMetadataResponseException : Exception
    {
        public OlapMetadataResponseException(string message)
            : base(message)
        {
        }
    }
}
