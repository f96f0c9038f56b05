using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Providers;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// Writes a grid into a file of one export kind.
    /// </summary>
    public interface IExportExcelWorker
    {
        byte[] Export(CellSetDataProvider cellSetDataProvider, ExportOptions exportOptions);
    }
}
