/*
 * Masks Attributes to the AllowCreate flag on both get and set, so a root folder carries no other
 * flag; the sealed override keeps subclasses from changing that.
 */
namespace Lanvafen.AgOlap.Controls.General
{
    public class RootFolderItem : FolderItem
    {
        public sealed override FolerItemAttributes Attributes
        {
            get { return base.Attributes & FolerItemAttributes.AllowCreate; }
            set { base.Attributes = value & FolerItemAttributes.AllowCreate; }
        }
    }
}
