using System;
using System.Text;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// One log entry of the OLAP service: the method, when it began, its request and its error.
    /// </summary>
    public class LogInfo
    {
        public string MethodName { get; set; }

        public string BeginTime { get; set; }

        public string SchemaType { get; set; }

        public string Schema { get; set; }

        public Exception Exc { get; set; }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendFormat("{0} (began {1})", MethodName, BeginTime);
            if (!string.IsNullOrEmpty(SchemaType))
                text.AppendFormat(" {0}: {1}", SchemaType, Schema);
            if (Exc != null)
                text.AppendLine().Append(Exc);
            return text.ToString();
        }
    }
}
