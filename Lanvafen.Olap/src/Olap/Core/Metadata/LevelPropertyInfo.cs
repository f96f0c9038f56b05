namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A member property of a level.
    /// </summary>
    public class LevelPropertyInfo : InfoBase
    {
        public LevelPropertyInfo()
        {
        }

        public LevelPropertyInfo(string caption, string name)
        {
            Caption = caption;
            Name = name;
        }

        /// <summary>
        /// The unique name of the level that has the property.
        /// </summary>
        public string ParentLevelId { get; set; }

        /// <summary>
        /// True for the properties that every level has (caption, key and the like).
        /// </summary>
        public bool IsSystem { get; set; }
    }
}
