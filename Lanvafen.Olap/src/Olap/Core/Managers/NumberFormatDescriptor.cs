/*
 * Pairs a number format code string with its Open XML number format id.
 */
namespace Lanvafen.Olap.Core.Managers
{
    using DocumentFormat.OpenXml;

    public class NumberFormatDescriptor
    {
        public string FormatCode { get; set; }

        public UInt32Value NumberFormatId { get; set; }
    }
}
