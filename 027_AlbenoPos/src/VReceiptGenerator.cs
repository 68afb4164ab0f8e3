/*
 * Produces a PDF copy of a finished draft through the VR_API PDF_V3 generator. The loyalty card
 * number is captured once at construction. Generate fills the receipt text and extra header data,
 * converts this class's configuration to the VR_API type, and runs generation behind a wait
 * dialog. Errors returned by the library are only logged, never rethrown.
 */
using Albeno.Pos.Formats;
using Albeno.Pos.UI.Forms;
using VR_API.PDF;
using System.Drawing;
using VR_API.CLASS_OBJECT;

using Albeno.Pos.LoyaltyWeb;
using IVReceiptConfiguration = Albeno.Pos.LoyaltyWeb.IVReceiptConfiguration;
namespace Albeno.Pos
{
    internal class VReceiptGenerator : IVReceiptGenerator
    {
        IVReceiptConfiguration configuration;
        /// <summary>
        /// Filled in the constructor; stays empty if reading the card number throws.
        /// </summary>
        string loyaltyCardNumber = string.Empty;


        internal VReceiptGenerator(ILoyaltyCardValidator loyaltyCardValidator, IVReceiptConfiguration configuration)
        {
            try
            {
                loyaltyCardNumber = loyaltyCardValidator.CardNumber;
            }
            catch
            {
                loyaltyCardNumber = string.Empty;
            }

            this.configuration = configuration;
        }//VReceiptGenerator



        /// <summary>
        /// Skips drafts whose item total is exactly 0, so a 0.00 bill never produces a PDF or shows
        /// the wait dialog.
        /// </summary>
        public void Generate(Draft draft, Albeno.Pos.Hosts.Host host)
        {
            //Kada je ukupno račun 0.00 din nema generisanja pdf kopije
            if (draft.Items.Total == 0)
            {
                return;
            }

            Wait wait = Wait.Show("GENERISANJE PDF KOPIJE RAČUNA U TOKU...");
                        
            VR_API.CLASS_OBJECT.PDFVReceiptAdditionalInfo pdfVReceiptAdditionalInfo = new VR_API.CLASS_OBJECT.PDFVReceiptAdditionalInfo();
            pdfVReceiptAdditionalInfo.LoyaltyCardNumber = loyaltyCardNumber;
            pdfVReceiptAdditionalInfo.SectorId = host.User.Point.Sector.Id.ToString();
            pdfVReceiptAdditionalInfo.SectorName = host.User.Point.Sector.Name;
            pdfVReceiptAdditionalInfo.ReceiptTotal = draft.Items.Total;
            // The loyalty points field is always sent as "0".
            pdfVReceiptAdditionalInfo.LoyaltyPoint = "0";
            pdfVReceiptAdditionalInfo.GUIDReceipt = draft.GuidHeaderReceipt;

            GenerateReceiptStringCollection generateReceiptStringCollection = new GenerateReceiptStringCollection();
            // The receipt text lines are built from the draft and host by
            // GenerateReceiptStringCollection before the additional info is attached.
            VR_API.CLASS_OBJECT.PDFVReceipt pdfVReceipt = generateReceiptStringCollection.SetStringCollection(draft, host);
            pdfVReceipt.AdditionalInfo = pdfVReceiptAdditionalInfo;

            // The configuration is converted again on each call, so changes to the shared
            // configuration object are picked up.
            VR_API.CLASS_OBJECT.IVReceiptConfiguration pdfVReceiptConfiguration = ConfigurationConverter();
            VR_API.PDF.PDF_V3 rPDF = new VR_API.PDF.PDF_V3(pdfVReceipt, Digits.LocalFull, pdfVReceiptConfiguration);
            // A returned error is logged only when error logging is enabled and the message is
            // non-empty. With Ok_Web set, only the message is written; otherwise it is logged as a
            // failure together with the receipt GUID.
            VR_API.CLASS_OBJECT.VReceiptError error = rPDF.GenerateTestPdf();
            if (Logger.Log.IsErrorEnabled && error != null && !string.IsNullOrEmpty(error.Message))
            {
                if (error.Ok_Web)
                {
                    Logger.Log.ErrorFormat("VReceipt generator message is {0}.", error.Message);
                }
                else
                {
                    Logger.Log.ErrorFormat("VReceipt generator failed! Error message is {0}. GUID_RECEIPT: {1}", error.Message, draft.GuidHeaderReceipt);
                }
            }

            wait.Hide();
            wait.Close();
        }//Generate

        /// <summary>
        /// Copies URLs, timeout, token, storage type, connection string and HDD path field by field
        /// into a new VR_API configuration object.
        /// </summary>
        private VR_API.CLASS_OBJECT.IVReceiptConfiguration ConfigurationConverter()
        {
            VR_API.CLASS_OBJECT.IVReceiptConfiguration result = new VR_API.CLASS_OBJECT.VReceiptConfiguration();
            result.PrimaryURL = configuration.PrimaryURL;
            result.SecondaryURL = configuration.SecondaryURL;
            result.TimeOutMillisec = configuration.TimeOutMillisec;
            result.Token = configuration.Token;
            result.StorageType = configuration.StorageType;
            result.ConnectionString = configuration.ConnectionString;
            result.PathHDD = configuration.PathHDD;
            return result;
        }//ConfigurationConverter

    }//class VReceiptGenerator
}//namespace Albeno.Pos
