namespace Lanvafen.Web.Olap
{
    /// <summary>
    /// Turns the key under which a file is kept into the link that downloads it.
    /// </summary>
    public interface IDownloadLinkBuilder
    {
        string GetDownloadLink(string key);
    }
}
