/*
 * A named source that enumerates image descriptors.
 */
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.ImageChoice
{
    public interface IImageStore
    {
        IEnumerable<ImageDescriptor> GetImageDescriptors();
        string Name { get; }
    }
}
