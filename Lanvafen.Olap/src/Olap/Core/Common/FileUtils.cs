using System.IO;

namespace Lanvafen.Olap.Core.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// True when the name can be a file's name: not blank and without the characters that file
        /// names cannot hold.
        /// </summary>
        public static bool IsFileNameValid(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
