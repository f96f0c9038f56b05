namespace Lanvafen.Olap.Core.Storage
{
    /// <summary>
    /// The name and description that a user gives a stored object; system objects are shared by all
    /// users.
    /// </summary>
    public class ObjectDescription
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsSystem { get; set; }
    }
}
