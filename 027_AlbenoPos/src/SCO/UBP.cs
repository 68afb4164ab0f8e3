/*
 * Handles the point-of-sale side of utility bill payment: it checks the payment host's
 * "address:port" setting, loads payee slip data and payment-code pairs from a database result,
 * sends XML requests over SSL and reads the database server's clock. UbpPayerHelper.Prepare takes
 * a DataSet. Its first table goes through PaymentSlipBuilderUtil to fill one slip builder per
 * payee barcode type, and its second table becomes a list of IN/OUT payment-code pairs.
 * GetPayeePayment and SifraPlacanjaZamenska only read what Prepare stored, so Prepare has to run
 * first. The UBP helpers keep no state and return each call's outcome as an ErrorsValidation or a
 * DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using System.Security.Cryptography;
using Albeno.Pos.UtilityBillPayment;

namespace Albeno.Pos.SCO
{
    class UbpServerDataConfiguration
    {
        private int port;
        private string address;
        private string url;
        private bool isvalid;

        internal UbpServerDataConfiguration(string configuration)
        {
            // Splitting on every colon means an IPv6 literal, or any value with a second colon,
            // gives more than two parts and leaves every field at its default.
            string[] serverDataArray = configuration.Split(':');

            if (serverDataArray.Length == 2)
            {
                address = serverDataArray[0];
                port = Converter.Convert2Int(serverDataArray[1]);

                if (IsIPv4(address) && port > 0)
                {
                    isvalid = true;
                }
            }
        }

        private static bool IsIPv4(string value)
        {
            string[] segments = value.Split('.');

            if (segments.Length != 4)
                return false;

            int znakBr;
            foreach (var s in segments)
            {
                if (!int.TryParse(s, out znakBr))
                {
                    return false;
                }
                else
                {
                    // Comparing the parsed number's text length with the segment's length rejects
                    // spellings that int.TryParse accepts but that are not canonical: "010" parses
                    // to 10, whose text is one character shorter, so the address fails, and "+1"
                    // and " 1" fail the same way.
                    if (!znakBr.ToString().Length.Equals(s.Length) || !(znakBr >= 0 && znakBr <= 255))
                        return false;
                }
            }
            return true;
        }

        public int PORT { get { return port; } }
        public string ADDRESS { get { return address; } }
        public string URL { get { return url; } }
        public bool ISVALID { get { return isvalid; } }
    }

    /// <summary>
    /// Sifre placanja za ulazna polja koje dolaze iz BarCode UPP-a
    /// </summary>
    public class SifraPlacanjaUbpInOut
    {
        public SifraPlacanjaUbpInOut(string sifrain, string sifraout)
        {
            this.SifraPlacanjaIn = sifrain;
            this.SifraPlacanjaOut = sifraout;
        }

        public string SifraPlacanjaIn { get; private set; }
        public string SifraPlacanjaOut { get; private set; }
    }

    public class UbpPayerHelper
    {
        /// <summary>
        /// Sifra placanja IN-OUT, prilikom isporuke
        /// </summary>
        private IList<SifraPlacanjaUbpInOut> getSifraPlacanjaUbpInOut;
        IDictionary<PayeePaymentSlipBarCodeType, IPayeePaymentSlipBuilder> listPayeePayment;

        internal UbpPayerHelper()
        {
            getSifraPlacanjaUbpInOut = new List<SifraPlacanjaUbpInOut>();
        }

        /// <summary>
        /// Expects table 0 to have FK_STATICNASTAVKA, PREFIX and PODATAK columns and table 1 to
        /// have SIFRA_PLACANJA_IN and SIFRA_PLACANJA_OUT. Any exception, such as a missing table or
        /// column, makes it return false. In that case, pairs added before the failure stay in the
        /// list and the dictionary keeps its previous value, which is null on a first call.
        /// </summary>
        internal bool Prepare(DataSet ds)
        {
            try
            {
                PaymentSlipBuilderUtil slipBuilderUtil = new PaymentSlipBuilderUtil(ds.Tables[0]);
                IPayeePaymentSlipBuilder payeePaymentSlipBuilderTelenor = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderTelenor, PayeePaymentSlipBarCodeType.TELENOR);

                IPayeePaymentSlipBuilder payeePaymentSlipBuilderInfostan = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderInfostan, PayeePaymentSlipBarCodeType.INFOSTAN);

                IPayeePaymentSlipBuilder payeePaymentSlipBuilderEps = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderEps, PayeePaymentSlipBarCodeType.EPS);

                IPayeePaymentSlipBuilder payeePaymentSlipBuilderPostaNet = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderPostaNet, PayeePaymentSlipBarCodeType.POSTA_NET);

                IPayeePaymentSlipBuilder payeePaymentSlipBuilderOrionTelekom = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderOrionTelekom, PayeePaymentSlipBarCodeType.ORION_TELEKOM);

                IPayeePaymentSlipBuilder payeePaymentSlipBuilderJkpInformatik = new NullPayeePaymentSlipBuilder();
                slipBuilderUtil.Populate(payeePaymentSlipBuilderJkpInformatik, PayeePaymentSlipBarCodeType.JKP_INFORMATIKA);

                // Rows are appended, so a second Prepare call adds a second copy of each pair;
                // because the lookup stops at the first match, the earliest pair for a code wins.
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    getSifraPlacanjaUbpInOut.Add(new SifraPlacanjaUbpInOut(row["SIFRA_PLACANJA_IN"].ToString(), row["SIFRA_PLACANJA_OUT"].ToString()));
                }

                listPayeePayment = new Dictionary<PayeePaymentSlipBarCodeType, IPayeePaymentSlipBuilder>
                {
                    {PayeePaymentSlipBarCodeType.TELENOR, payeePaymentSlipBuilderTelenor},
                    {PayeePaymentSlipBarCodeType.INFOSTAN, payeePaymentSlipBuilderInfostan},
                    {PayeePaymentSlipBarCodeType.EPS, payeePaymentSlipBuilderEps},
                    {PayeePaymentSlipBarCodeType.POSTA_NET, payeePaymentSlipBuilderPostaNet},
                    {PayeePaymentSlipBarCodeType.ORION_TELEKOM,  payeePaymentSlipBuilderOrionTelekom},
                    {PayeePaymentSlipBarCodeType.JKP_INFORMATIKA,  payeePaymentSlipBuilderJkpInformatik}
                };

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the OUT code of the first stored pair whose IN code equals the argument by
        /// exact, case-sensitive comparison, or the argument itself when nothing matches. With a
        /// stored pair ("A", "B"), "A" gives "B" and "C" gives "C".
        /// </summary>
        internal string SifraPlacanjaZamenska(string sifraPlacanjaIn)
        {
            string sifraplacanjaout = sifraPlacanjaIn;
            foreach (var item in getSifraPlacanjaUbpInOut)
            {
                if (item.SifraPlacanjaIn.Equals(sifraPlacanjaIn))
                {
                    sifraplacanjaout = item.SifraPlacanjaOut;
                    break;
                }
            }
            return sifraplacanjaout;
        }

        internal IDictionary<PayeePaymentSlipBarCodeType, IPayeePaymentSlipBuilder> GetPayeePayment { get { return listPayeePayment; } }
    }

    class PaymentSlipBuilderUtil
    {
        private DataTable dt;

        internal PaymentSlipBuilderUtil(DataTable dt)
        {
            this.dt = dt;
        }

        /// <summary>
        /// Scans every row and keeps those whose FK_STATICNASTAVKA equals the barcode type's
        /// numeric value, copying PODATAK into the builder property chosen by PREFIX. Prefixes must
        /// match exactly, colon included, and rows with other prefixes are skipped. When two rows
        /// for one type share a prefix, the later row overwrites the earlier value.
        /// </summary>
        internal void Populate(IPayeePaymentSlipBuilder payeePaymentSlipBuilder, PayeePaymentSlipBarCodeType payeePaymentSlipBarCodeType)
        {
            foreach (DataRow row in dt.Rows)
            {
                // The cast unboxes the column value, so the column must hold a boxed int; any
                // other stored type throws, which Prepare turns into a false result.
                if ((int) row["FK_STATICNASTAVKA"] == (int) payeePaymentSlipBarCodeType)
                {
                    if (row["PREFIX"].ToString().Equals("NP:"))
                    {
                        payeePaymentSlipBuilder.Naziv_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("AD:"))
                    {
                        payeePaymentSlipBuilder.Ulica_i_broj_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("ME:"))
                    {
                        payeePaymentSlipBuilder.Ptt_i_mesto_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("RN:"))
                    {
                        payeePaymentSlipBuilder.Racun_ili_iban_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("SN:"))
                    {
                        payeePaymentSlipBuilder.Sifra_namene_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("OP:"))
                    {
                        payeePaymentSlipBuilder.Opis_placanja_primalac = row["PODATAK"].ToString();
                    }
                    if (row["PREFIX"].ToString().Equals("MP:"))
                    {
                        payeePaymentSlipBuilder.Model_primalac = row["PODATAK"].ToString();
                    }
                }
            }
        }
    }

    class UBP
    {
        /// <summary>
        /// Klijent pozivanje
        /// </summary>
        internal static ErrorsValidation UtilityBillPaymentSSL(string ipAddress, int port, System.Xml.Linq.XDocument xDocument, XDocumentType xDocumentType, string encodingType)
        {
            int sendTimeout = 30000;
            int receiveTimeout = 30000;

            GetSslStreamResponce objStreamResponce = UtilityBillPayment.UBP.SslStreamResponce(ipAddress, port, xDocument, xDocumentType, encodingType, sendTimeout, receiveTimeout);

            // Only ErrorType.NoError gives a true result, with the received message as its text; a
            // null response and every reported error give false.
            if (objStreamResponce != null)
            {
                if (objStreamResponce.ErrorType == ErrorType.NoError)
                {
                    return new ErrorsValidation(objStreamResponce.MessageRecieved, true);
                }
                else
                {
                    // Timeouts and other errors get different texts from Strings.List, and the
                    // chosen text is prepended to whatever was received; MessageError reaches only
                    // the debug log.
                    string message = objStreamResponce.ErrorType == ErrorType.Timeout ? Strings.List[725] : Strings.List[726];

                    Logger.Log.DebugFormat("[UBP]Error UtilityBillPaymentSSL => ErrorType: {0}, Error: {1}", objStreamResponce.ErrorType, objStreamResponce.MessageError);

                    return new ErrorsValidation(message + objStreamResponce.MessageRecieved, false);
                }
            }
            else
            {
                Logger.Log.DebugFormat("[UBP]Unexpected Error UtilityBillPaymentSSL => {0}", Strings.List[727]);

                return new ErrorsValidation(Strings.List[727], false);
            }
        }

        /// <summary>
        /// Datum iz servera
        /// </summary>
        internal static DateTime GetDateTimeFromServerWorkingHour()
        {
            // Falls back to the local DateTime.Now when the query returns null or the converted
            // value's year is 2000 or earlier, so a converted date such as year 1 or 1900 is never
            // returned.
            object serverTime = Sql.VratiPodatakExecuteText("select GETDATE()");
            DateTime dt = DateTime.Now;
            if (serverTime != null)
            {
                DateTime dtNow = Converter.Convert2Datum(serverTime);
                if (dtNow.Date.Year > 2000)
                {
                    dt = Converter.Convert2Datum(serverTime);
                }
            }
            return dt;
        }
    }
}
