/*
 * Holds a cell's fore and back colors, its number format id and a cell format id. Compare matches
 * colors by string equality and the number format only when both refer to the same instance.
 */
namespace Lanvafen.Olap.Core.Managers
{
    using DocumentFormat.OpenXml;

    public class CellFormatDescriptor
    {
        public string ForeColor { get; set; }

        public string BackColor { get; set; }

        public UInt32Value NumberFormatId { get; set; }

        public UInt32Value CellFormatId { get; set; }

        /// <summary>
        /// CellFormatId plays no part in the match.
        /// </summary>
        public bool Compare(CellFormatDescriptor descriptor)
        {
            return ForeColor == descriptor.ForeColor
                && BackColor == descriptor.BackColor
                && ReferenceEquals(NumberFormatId, descriptor.NumberFormatId);
        }
    }
}
