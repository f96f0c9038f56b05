namespace Lanvafen.AgOlap.Controls.ImageChoice
{
    /// <summary>
    /// One image of an image store.
    /// </summary>
    public class ImageDescriptor
    {
    }
}
