/*
 * Checks a backup folder setting. Null or empty is rejected, "-" (backup off) skips the existence
 * check, and any other path must exist. A null return means the setting is valid.
 */
using System.IO;

namespace Albeno.Pos.Devices
{
    internal class DiskPathConfigurationCheck : IDiskPathConfigurationCheck
    {
        public Errors Validate(string path)
        {
            const string flagNotUsingBackUp = "-";
            if (string.IsNullOrEmpty(path))
                return new Errors("Konfiguracija nije odgovarajuća.");
            if (path != flagNotUsingBackUp && !Directory.Exists(path))
                return new Errors("Putanja nije pronadjena.");
            return null;
        }

    }
}
