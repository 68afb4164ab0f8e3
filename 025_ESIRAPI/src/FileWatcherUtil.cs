/*
 * Creates a named subfolder under a base path if it does not exist yet, adding a trailing
 * backslash to the base first. Any failure is ignored, so a caller cannot tell from this method
 * whether the folder now exists.
 */
using System;
using System.IO;

namespace ESIR_API
{
    internal class FileWatcherUtil
    {
        internal void CreateFolder(string path, string folder)
        {
            try
            {
                if (!path.EndsWith(@"\")) path += @"\";
                string folderPath = string.Format(@"{0}{1}", path, folder);
                if (Directory.Exists(folderPath)) return;
                Directory.CreateDirectory(folderPath);
            }
            catch { }
        }

    }
}
