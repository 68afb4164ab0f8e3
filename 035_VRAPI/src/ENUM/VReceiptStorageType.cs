using System;
using System.Linq;

namespace VR_API.ENUM
{
    /// <summary>
    /// Represents a Class with which is setting the Storage type for the receipt.
    /// </summary>
    public enum VReceiptStorageType
    {
        /// <summary>
        /// No storage Type, but did not sent from the Application.
        /// </summary>
        None = 0,

        /// <summary>
        /// Receipt will be sent from the Application into the VReceipt Local Web Service. 
        /// Local Web Service, is the Web Service that is installed at the Store and the Receipt will be save onto the Store Database.
        /// </summary>
        LocalWebRequest = 1,

        /// <summary>
        /// Receipt will be sent from the Application into the VReceipt Backoffice Web Service. 
        /// Backoffice Web Service, is the Web Service that is installed on the Head Quarter and the Receipt will be save onto the Backoffice Database.
        /// </summary>
        BackOfficeWebRequest = 2,

        /// <summary>
        /// Receipt will be saved into a XML and PDF file, which are saved in a shared Backoffice Folder. 
        /// Each Store is pushing the files into the Backoffice Folder and then there is an Application Service that is collecting the files into database from the Backoffice Folder.
        /// </summary>
        SaveAsFile = 3,

        /// <summary>
        /// The till's names for the local and the back-office store database.
        /// </summary>
        SaveToLocalDB = LocalWebRequest,
        SaveToDB = BackOfficeWebRequest,

        /// <summary>
        /// The till sends the receipt to the SuperCard service itself, with its error details
        /// (ForResponceFormat) or without them (WhenResponceFormatEmpty).
        /// </summary>
        ForResponceFormat = 4,
        WhenResponceFormatEmpty = 5
    }
}
