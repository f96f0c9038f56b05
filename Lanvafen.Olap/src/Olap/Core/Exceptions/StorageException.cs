using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Olap.Core.Exceptions
{
    /// <summary>
    /// The serialisable form of a storage error that the OLAP service sends to its client.
    /// </summary>
    public class StorageException
    {
        public string ExceptionType { get; set; }

        public string Message { get; set; }

        public string Serialize()
        {
            return XmlSerializationUtility.Obj2XmlStr(this);
        }
    }
}
