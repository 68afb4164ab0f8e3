using System;
using System.IO;

namespace ESIR_API
{
    class FileWatcherUtil
    {
        /// <summary>
        /// Metoda za kreiranje foldera, nece se kreirati ukoliko je to vec uradjeno
        /// </summary>
        /// <param name="path"></param>
        /// <param name="folder"></param>
        internal void CreateFolder(string path, string folder)
        {
            try
            {
                // Adds the trailing separator only for the folder created here, not for the path
                // held by callers.
                if (!path.EndsWith("\\"))
                    path = path + "\\";

                string createPath = string.Format(@"{0}{1}", path, folder);
                if (Directory.Exists(createPath))
                {
                    return;
                }
                DirectoryInfo di = Directory.CreateDirectory(createPath);
            }
            catch
            {
                return;
            }
        }
    }
}
