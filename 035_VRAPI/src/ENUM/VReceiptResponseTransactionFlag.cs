using System.Linq;

namespace VR_API.ENUM
{
    /// <summary>
    /// Represents a Class which contains all possible status responses for sending receipt to the VReceipt WebService through WebRequest.
    /// </summary>
    public enum VReceiptResponseTransactionFlag
    {
        /// <summary>
        /// No transfer method choosen on Application
        /// </summary>
        None = -1,
        /// <summary>
        /// Receipt successfully saved on server.
        /// </summary>
        Accepted = 0,
        /// <summary>
        /// Sync with the central system had no success last time, receipt is not tracked for sure on server.
        /// </summary>
        AcceptedNotConfirmed = 1,
        /// <summary>
        /// There is an error contained in PS2 application sent data object, server could not deserialize object from JSON.
        /// </summary>
        NotAcceptedContentError = 2,
        /// <summary>
        /// Receipt is already contained on Database (doubled receipt)
        /// </summary>
        AlreadyExist = 3,
        /// <summary>
        /// Receipt was rejected from server cause of some error like wrong data, cannot be saved to database etc.
        /// </summary>
        NotAcceptedInternalError = 4,
        /// <summary>
        /// Response is not given from server due Timeout (or other) connection problems.
        /// </summary>
        ConnectionTimeout = 5,
        /// <summary>
        /// WebRequest cannot connected to webservice cause of internet disability (or in general network problems).
        /// </summary>
        NoResponse = 97,
        /// <summary>
        /// Cannot be defined cause of errors in any section of system (one or both of main and secondary website)
        /// </summary>
        UndefinedError = 98,
        /// <summary>
        /// Fault comes from middleware (PEF) or EFT to receive receipt from PS2 Application
        /// </summary>
        StructuralError = 99,
        /// <summary>
        /// This is a flag that Backoffice Web Service will send receipt to the VReceipt Web Service
        /// </summary>
        WillSendFromBackOffice = 100
    }
}
