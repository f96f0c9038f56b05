using System;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A named property value of a cell or a row member; for a row member, Index numbers its top
    /// row member and LevelDepth is the member's.
    /// </summary>
    [Serializable]
    public class PropertyMember
    {
        public string Key { get; set; }

        public object Value { get; set; }

        public int Index { get; set; }

        public int LevelDepth { get; set; }
    }
}
