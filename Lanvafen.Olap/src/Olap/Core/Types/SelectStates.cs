namespace Lanvafen.Olap.Core.Types
{
    public enum SelectStates
    {
        Selected_Self,
        Include,

        /// <summary>
        /// The node stands for a level: all its members are chosen, except those below the node
        /// marked Excluded.
        /// </summary>
        Selected_Level,

        /// <summary>
        /// The member is taken out of what the node above it chooses.
        /// </summary>
        Excluded,

        Selected = Selected_Self
    }
}
