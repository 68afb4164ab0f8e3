/*
 * Writes backup text as a .txt file into one folder. Any exception from the write becomes an
 * Errors value headed by a message for the destination.
 */
namespace Albeno.Pos.Devices
{
    using System;
    using System.IO;

    internal class FilesBackUp
    {
        private string path;
        /// <summary>
        /// Stays empty for destinations other than Hdd and Usb, and the error text then starts with
        /// just the newline.
        /// </summary>
        private readonly string errorFlag = string.Empty;
        private const string extension = ".txt";

        internal FilesBackUp(string path, RegisterReceiptBackUpDestination destination)
        {
            this.path = path;
            if (destination == RegisterReceiptBackUpDestination.Hdd)
            {
                errorFlag = "ČUVANJE DATOTEKE NA DISK NEUSPEŠNO!!!";
            }
            if (destination == RegisterReceiptBackUpDestination.Usb)
            {
                errorFlag = "ČUVANJE DATOTEKE NA FLASH MEMORIJU NEUSPEŠNO!!!";
            }
        }

        internal Errors BackUpFiles(string backUpContent, string fileName)
        {
            string result = string.Empty;
            string appendExtensionToFileName = string.Format("{0}{1}", fileName, extension);
            try
            {
                // The path is joined with a backslash, so path "C:\Backup" and fileName "R1" give
                // "C:\Backup\R1.txt". File.WriteAllText replaces any existing file of that name.
                File.WriteAllText(string.Format(@"{0}\{1}", path, appendExtensionToFileName), backUpContent);
            }
            catch (Exception ex)
            {
                result = errorFlag + System.Environment.NewLine + ex.Message;
            }

            // Null means the write succeeded, since result is set only in the catch.
            return string.IsNullOrEmpty(result) ? null : new Errors(result);
        }
    }
}
