/*
 * Writes receipt backups to the hard disk and the USB folder named in the online fiscalization
 * configuration. A writer is created only for a destination whose Validate returns null. DoBackUp
 * writes the same content to every writer that exists and gathers their failures into one Errors
 * value.
 */
namespace Albeno.Pos.Devices
{
    internal class RegisterReceiptBackUpfactory
    {
        private FilesBackUp backUpFileUsb;
        private FilesBackUp backUpFileHdd;

        internal RegisterReceiptBackUpfactory(IOnLineFiscalizeConfiguration onLineFiscalizeConfiguration)
        {
            string usbFlashDriveFolderPath = onLineFiscalizeConfiguration.UsbDriveName4Log;
            string hardDiskFolderPath = onLineFiscalizeConfiguration.HDDrivePath4Log;
            Errors validate = onLineFiscalizeConfiguration.Validate(RegisterReceiptBackUpDestination.Hdd);
            if (validate == null)
            {
                backUpFileHdd = new FilesBackUp(hardDiskFolderPath, RegisterReceiptBackUpDestination.Hdd);
            }
            validate = onLineFiscalizeConfiguration.Validate(RegisterReceiptBackUpDestination.Usb);
            if (validate == null)
            {
                backUpFileUsb = new FilesBackUp(usbFlashDriveFolderPath, RegisterReceiptBackUpDestination.Usb);
            }
        }

        /// <summary>
        /// Both destinations are tried even if the first one fails. Example: the disk write fails
        /// and the USB write succeeds, giving an Errors value with only the disk message. The
        /// result is null when both writes succeed or neither destination was created.
        /// </summary>
        internal Errors DoBackUp(string backUpContent, string fileName)
        {
            Errors err = null;
            string message = string.Empty;
            if (backUpFileHdd != null)
            {
                err = backUpFileHdd.BackUpFiles(backUpContent, fileName);
                if (err != null)
                    message += err.Message + System.Environment.NewLine;
            }
            if (backUpFileUsb != null)
            {
                err = backUpFileUsb.BackUpFiles(backUpContent, fileName);
                if (err != null)
                    message += err.Message + System.Environment.NewLine;
            }
            
            // TrimEnd drops the trailing newline after the last message.
            return string.IsNullOrEmpty(message) ? null : new Errors(message.TrimEnd());
        }
    }
}
