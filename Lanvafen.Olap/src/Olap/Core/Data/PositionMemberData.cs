namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// One member of a position: the key of the member in its axis's Members.
    /// </summary>
    public class PositionMemberData
    {
        public PositionMemberData()
        {
        }

        public PositionMemberData(int id)
        {
            Id = id;
        }

        public int Id { get; set; }

        public bool DrilledDown { get; set; }
    }
}
