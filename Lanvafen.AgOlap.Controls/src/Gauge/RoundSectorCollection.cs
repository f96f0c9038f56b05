using System.Collections.ObjectModel;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// The sectors of a RoundSectorStackControl, in the order they follow each other on the dial.
    /// </summary>
    public class RoundSectorCollection : ObservableCollection<RoundSector>
    {
    }
}
