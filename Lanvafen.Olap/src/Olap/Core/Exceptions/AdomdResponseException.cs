using System;
using System.Globalization;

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

        /// <summary>
        /// The server's error number; 0 when the server gave a kind of error instead of a number.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                int code;
                return int.TryParse(Error.ErrorCode, NumberStyles.Integer, CultureInfo.InvariantCulture, out code) ? code : 0;
            }
        }
    }
}
