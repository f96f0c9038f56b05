namespace Lanvafen.Analytics.PivotGrid.Server.Handlers
{
    /// <summary>
    /// AutoOpenFileHandler.ashx: the body is a file the client made (the grid's XML export); it is
    /// kept under the posted fileName, so that the client's next GET of the handler opens it.
    /// </summary>
    public class AutoOpenFileHandler : ExportHandlerBase
    {
        protected override string Export(byte[] body, string fileName)
        {
            return Keep(fileName, body);
        }
    }
}
