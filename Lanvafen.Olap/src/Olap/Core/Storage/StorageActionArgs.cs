namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// A request to the storage: what to do (ActionType), on which kind of object, with which file
    /// and content.
    /// </summary>
    public class StorageActionArgs
    {
        public StorageActionTypes ActionType { get; set; }

        public StorageContentTypes ContentType { get; set; }

        public string Content { get; set; }

        public StorageFileDescription FileDescription { get; set; }

        /// <summary>
        /// The client project that the request comes from.
        /// </summary>
        public string ProjectName { get; set; }
    }
}
