using System;

namespace Lanvafen.Olap.Core.Exceptions
{
    /// <summary>
    /// A server error that the OLAP service reported, raised on the client's side.
    /// </summary>
    public class AdomdResponseException : Exception
    {
        public AdomdResponseException(ADOMDException error)
            : base(error.LocalizedErrorMessage)
        {
            Error = error;
        }

        public ADOMDException Error { get; private set; }
    }
}
