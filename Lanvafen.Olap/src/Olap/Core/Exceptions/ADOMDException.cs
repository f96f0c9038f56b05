using System.Globalization;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Microsoft.AnalysisServices.AdomdClient;

namespace Lanvafen.Olap.Core.Exceptions
{
    /// <summary>
    /// The serialisable form of a server error that the OLAP service sends to its client.
    /// </summary>
    public class ADOMDException
    {
        /// <summary>
        /// The server's error number for an error response, else the kind of the error (the
        /// exception's type name, or an ADOMDCustomErrorCode).
        /// </summary>
        public string ErrorCode { get; set; }

        public string LocalizedErrorMessage { get; set; }

        public static ADOMDException Create(AdomdException exception)
        {
            var response = exception as AdomdErrorResponseException;
            return new ADOMDException
            {
                ErrorCode = response != null ? response.ErrorCode.ToString(CultureInfo.InvariantCulture) : exception.GetType().Name,
                LocalizedErrorMessage = exception.Message
            };
        }

        public static ADOMDException Create(ADOMDCustomErrorCode errorCode)
        {
            return new ADOMDException
            {
                ErrorCode = errorCode.ToString(),
                LocalizedErrorMessage = errorCode == ADOMDCustomErrorCode.OutOfMemoryException
                    ? Localization.QueryOutOfMemory
                    : null
            };
        }

        public string Serialize()
        {
            return XmlSerializationUtility.Obj2XmlStr(this);
        }

        public static ADOMDException Deserialize(string xml)
        {
            return XmlSerializationUtility.XmlStr2Obj<ADOMDException>(xml);
        }
    }
}
