namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    /// <summary>
    /// The status that checkConnection answers as a number: 1 when the connection opens and its cubes
    /// can be read, 0 when not (the older checkConnectionString answered CanConnect 1 or 0).
    /// </summary>
    public enum ConnectionStatus
    {
        NoConnected = 0,
        Connected = 1
    }
}
