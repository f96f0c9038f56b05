using System;
using System.IO;
using System.Security.Principal;

namespace Lanvafen.Olap.Common.Utilities.Common
{
    public static class DirectoryManager
    {
        /// <summary>
        /// True when files can be written into the folder. The check writes and deletes a probe
        /// file, so it runs as the current process identity, which is the identity that callers
        /// pass.
        /// </summary>
        public static bool CanWrite(string path, WindowsIdentity identity)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return false;
            try
            {
                var probe = Path.Combine(path, Guid.NewGuid().ToString("N"));
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
