namespace Lanvafen.Web.Olap
{
    /// <summary>
    /// Base of the web services over OlapDataService; its type names their log.
    /// </summary>
    public abstract class OlapWebServiceBase
    {
    }
}
