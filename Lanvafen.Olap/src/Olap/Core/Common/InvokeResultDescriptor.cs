using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The answer of the OLAP service to one action: its content and what kind of content it is.
    /// IsArchive means that the content is zipped and base64-encoded (ZipCompressor).
    /// </summary>
    public class InvokeResultDescriptor
    {
        public InvokeResultDescriptor()
        {
            Headers = new HeaderCollection();
        }

        public InvokeResultDescriptor(string content)
            : this(content, InvokeContentType.Unknown)
        {
        }

        public InvokeResultDescriptor(string content, InvokeContentType contentType)
            : this()
        {
            Content = content;
            ContentType = contentType;
        }

        public string Content { get; set; }

        public InvokeContentType ContentType { get; set; }

        public bool IsArchive { get; set; }

        public HeaderCollection Headers { get; set; }

        public static string Serialize(InvokeResultDescriptor descriptor)
        {
            return XmlSerializationUtility.Obj2XmlStr(descriptor);
        }

        public static InvokeResultDescriptor Deserialize(string xml)
        {
            return XmlSerializationUtility.XmlStr2Obj<InvokeResultDescriptor>(xml);
        }
    }
}
