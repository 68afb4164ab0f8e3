/*
 * Maps instruction byte codes to names, each tagged with a Description attribute whose text can be
 * read through reflection. The byte underlying type lets a raw instruction byte be cast straight
 * to a member.
 */
using System.ComponentModel;

namespace SYVEREL.Common
{
    /// <summary>
    /// The underlying type is byte, so every value must lie between 0 and 255, and a raw byte casts
    /// directly to this enum.
    /// </summary>
    public enum InstructionCodeEx : byte
    {
        [Description("ERASE BINARY")]
        EraseBinary = 0x0E,
        [Description("VERIFY")]
        Verify = 0x20,
        [Description("MANAGE CHANNEL")]
        ManageChannel = 0x70,
        [Description("EXTERNAL AUTHENTICATE")]
        ExternalAuthenticate = 0x82,
        [Description("GET CHALLENGE")]
        GetChallenge = 0x84,
        [Description("INTERNAL AUTHENTICATE")]
        InternalAuthenticate = 0x86,
        [Description("SELECT FILE")]
        SelectFile = 0xA4,
        [Description("READ BINARY")]
        ReadBinary = 0xB0,
        [Description("READ RECORD(S)")]
        ReadRecord = 0xB2,
        [Description("GET RESPONSE")]
        GetResponse = 0xC0,
        [Description("ENVELOPE")]
        Envelope = 0xC2,
        [Description("GET DATA")]
        GetData = 0xCA,
        [Description("WRITE BINARY")]
        WriteBinary = 0xD0,
        [Description("WRITE RECORD")]
        WriteRecord = 0xD2,
        [Description("UPDATE BINARY")]
        UpdateBinary = 0xD6,
        [Description("PUT DATA")]
        PutData = 0xDA,
        [Description("UPDATE DATA")]
        UpdateData = 0xDC,
        [Description("APPEND RECORD")]
        AppendRecord = 0xE2,

        /// <summary>
        /// The entries from here on use mixed-case descriptions, and their values are not kept in
        /// numeric order.
        /// </summary>
        [Description("Export Certificate")]
        ExportCertificate = 0x04,
        [Description("Get Secure Element Api Version")]
        GetSecureElementVersion = 0x08,
        [Description("Get Audit Version")]
        GetSecureElementAuditVersion = 0x0A,
        [Description("Amount Status")]
        AmountStatus = 0x14,
        [Description("PIN Verify")]
        PinVerify = 0x11,
        [Description("Sign Invoice")]
        SignInvoice = 0x13,
        [Description("Export TaxCore Public Key")]
        ExportTaxCorePublicKey = 0x07,
        [Description("Export Internal Data")]
        ExportInternalData = 0x12,
        [Description("Start Audit")]
        StartAudit = 0x21,
        /// <summary>
        /// EndAudit shares 0x20 with Verify, so the two names compare equal, and turning the byte
        /// 0x20 back into a name or description may give either one.
        /// </summary>
        [Description("End Audit")]
        EndAudit = 0x20,
        [Description("SE_Command")]
        SE_Command= 0x40,
        /// <summary>
        /// The last three values are written in decimal: 22 is 0x16, 21 is 0x15 and 51 is 0x33.
        /// </summary>
        [Description("Get Pin Tries Left")]
        GetPinTriesLeft = 22,
        [Description("Get Last Signed Invoice")]
        GetLastSignedInvoice = 21,
        [Description("Get CertParams")]
        GetCertParams = 51,
    }
}
