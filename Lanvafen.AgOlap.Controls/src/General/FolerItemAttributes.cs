using System;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Разрешенные действия над элементом папки.
    /// </summary>
    [Flags]
    public enum FolerItemAttributes
    {
        AllowDelete = 1,
        AllowCreate = 2,
        AllowRename = 4,
        /// <summary>
        /// AllowAll equals 7. There is no zero member, so 0 means nothing is allowed.
        /// </summary>
        AllowAll = AllowDelete | AllowCreate | AllowRename
    }
}
