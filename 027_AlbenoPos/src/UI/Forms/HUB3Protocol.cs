/*
 * Wraps the HUB3 exchanges used by the POS in static calls: checking one account, voiding one
 * account or a whole session, authorizing a session and an echo test. Each public method calls a
 * private Out* method, which builds the request with XDocuments, sends it with
 * UBP.UtilityBillPaymentSSL and turns the reply into a HUB3AccountReceived. The public method then
 * compares the reply's code with responceCodeOk and updates the account or session objects through
 * their setters. It returns null on success, or an Errors built from the reply's description.
 * Transport failures become code "901". Replies that contain neither an error element nor the
 * expected element become code "902".
 */
using System;
using System.Xml.Linq;
using Albeno.Pos.SCO;
using Albeno.Pos.Hosts;
using XDocumentType = Albeno.Pos.UtilityBillPayment.XDocumentType;

namespace Albeno.Pos.UI.Forms
{
    internal class HUB3Protocol
    {
        /// <summary>
        /// Success code; every public method here compares the reply's ResponceCode with this
        /// value, and any other code counts as failure.
        /// </summary>
        public static readonly string responceCodeOk = "000";
        /// <summary>
        /// Label inserted into the "901" text of the account check, followed by the account's
        /// RedniBroj.
        /// </summary>
        private static string messageAccountNo = "Broj naloga:";
        /// <summary>
        /// Format text whose {0} is filled with the account's RedniBroj when the account-check
        /// reply has no recognized element.
        /// </summary>
        private static string messageCommuniqueErrorCheckAccount = "Sadržaj primljenog odgovora neodgovarajući. Problem u komunikaciji. (Provera naloga br.: {0})";
        private static string messageCommuniqueErrorVoidSession = "Sadržaj primljenog odgovora neodgovarajući. Problem u komunikaciji. (storno čitave sesije)";
        /// <summary>
        /// Format text whose {0} is filled with the account's RedniBroj when the void-account reply
        /// has no recognized element.
        /// </summary>
        private static string messageCommuniqueErrorVoidAccount = "Sadržaj primljenog odgovora neodgovarajući. Problem u komunikaciji. (storno naloga broj: {0})";
        private static string messageCommuniqueErrorAuthotizationSession = "Sadržaj primljenog odgovora neodgovarajući. Problem u komunikaciji. (autorizacija sesije)";
        private static string messageCommuniqueErrorEchoTest = "Sadržaj primljenog odgovora neodgovarajući. Problem u komunikaciji. (echo test)";


        /// <summary>
        /// Konstruktor
        /// </summary>
        public HUB3Protocol()
        {
        }

        /// <summary>
        /// Provera naloga
        /// </summary>
        /// <param name="hub3Account">Nalog koji se proverava</param>
        /// <returns>Ako je nalog validan - vraća se null, u suprotnom vraća se tekst greške</returns>
        static public Errors HUB3AccountChecker(HUB3Account hub3Account,string zid, Albeno.Pos.Hosts.Host host, string ipaddress, int portno)
        {
            // The call either returns a synthetic "901" or "902" result or the parsed reply, so
            // hub3AccountReceived is used below without a null check.
            HUB3AccountReceived hub3AccountReceived = OutCheckerAccount(hub3Account,zid,ipaddress,portno);

            // The received data is stored on the account before the code is checked, so the
            // account holds the reply even when the check fails.
            hub3Account.SetterHUB3AccountReceived(hub3AccountReceived,host,zid);

            // Any code other than "000", including the local "901" and "902", turns the reply's
            // description into the returned error.
            if (hub3AccountReceived.ResponceCode != HUB3Protocol.responceCodeOk)
                return new Errors(hub3AccountReceived.Description);

            return null;
        }

        /// <summary>
        /// Storniranje čitave sesije
        /// </summary>
        static public Errors HUB3SessionVoider(HUB3Session hub3Session, Albeno.Pos.Hosts.Host host, string ipaddress, int portno)
        {
            // Stays null when the session has no accounts, so an empty session that HUB3 voids
            // successfully returns null.
            Errors errors = null;

            // The whole session is voided in HUB3 by its ZID alone; no account data is sent.
            HUB3AccountReceived hub3AccountReceived = OutVoiderSession(hub3Session.ZID.ZID,ipaddress,portno);

            if (hub3AccountReceived.ResponceCode == HUB3Protocol.responceCodeOk)
            {
                // Accounts are marked Void locally only after HUB3 has confirmed the session void.
                foreach (HUB3Account hub3Account in hub3Session.HUB3AccountCollection) {
                   errors = hub3Account.SetterStatus(host, hub3Session.ZID.ZID, HUB3AccountStatus.Void);
                   // The loop stops at the first account whose status update fails, so accounts
                   // after it keep their previous status.
                   if (errors != null) {
                       return errors;
                   }
                }
            }
            else
                return new Errors(hub3AccountReceived.Description);

            // Reached only on success, where errors is still null.
            return errors;
        }

        /// <summary>
        /// Storniranje naloga
        /// </summary>
        /// <param name="hub3Account">nalog koji se storunira</param>
        /// <returns>Vraća null ako je operacija uspešna, u suprotnom tekst poruke</returns>
        static public Errors HUB3AccountVoider(HUB3Account hub3Account, Albeno.Pos.Hosts.Host host, string zid,string ipaddress, int portno)
        {
            // Returned unchanged as null when HUB3 accepts the void and the local status update
            // succeeds.
            Errors errors = null;

            // ovde se komunicira sa HUB3
            HUB3AccountReceived hub3AccountReceived = OutVoiderAccount(hub3Account,zid,ipaddress,portno);

            if (hub3AccountReceived.ResponceCode == HUB3Protocol.responceCodeOk) {
                // The local Void status is written only after HUB3 has confirmed the void.
                errors = hub3Account.SetterStatus(host, zid, HUB3AccountStatus.Void);
                if (errors != null) {
                    return errors;
                }
            }
            else
                return new Errors(hub3AccountReceived.Description);

            return errors;
        }

        /// <summary>
        /// Autorizacija svih naloga, pod kom će se sesija
        /// proknjižiti u HUB3
        /// </summary>
        /// <param name="host"></param>
        static public Errors HUB3SessionAuthorization(HUB3Session hub3Session, Albeno.Pos.Hosts.Host host, string ipaddress, int portno)
        {
            // The request carries the session ZID, the number of accounts and the total as text,
            // taken from the session.
            HUB3AccountReceived hub3AccountReceived = OutAuthorizationSession(hub3Session, ipaddress, portno);

            // The reply is given a validation result whose validity equals "code is 000", so later
            // readers of the reply can see whether the authorization passed.
            hub3AccountReceived.SetError(new ErrorsValidation(hub3AccountReceived.Description, hub3AccountReceived.ResponceCode == responceCodeOk));
            // Accounts are flagged as validated and paid only on success. On failure they are left
            // as they were, while the session is still stored as Unauthorized.
            if (hub3AccountReceived.ResponceCode == responceCodeOk)
                foreach (HUB3Account hub3Account in hub3Session.HUB3AccountCollection) {
                    hub3Account.SetterValidatedPaid();
                }

            // The result of storing the session status is what the caller receives. The status is
            // Authorized on "000" and Unauthorized otherwise, and the reply itself is passed along
            // with it.
            return hub3Session.SetAuthorized(hub3AccountReceived,host,hub3Session.ZID.ZID,hub3AccountReceived.ResponceCode == responceCodeOk?HUB3SessionStatus.Authorized : HUB3SessionStatus.Unauthorized);
        }

        /// <summary>
        /// Only the session's ZID is used, to identify the echo request.
        /// </summary>
        static public Errors HUB3Echo(HUB3Session hub3Session, string ipaddress, int portno )
        {
            HUB3AccountReceived hub3AccountReceived = OutEchoTest(hub3Session.ZID.ZID,ipaddress,portno);

            if ( hub3AccountReceived.ResponceCode != responceCodeOk ) 
                return new Errors(hub3AccountReceived.Description);

            return null;
        }

        /// <summary>
        /// Sends the account-check request for one account and maps the reply to a
        /// HUB3AccountReceived.
        /// </summary>
        private static HUB3AccountReceived OutCheckerAccount(HUB3Account hub3Account,string zid,string ipaddress,int portno)
        {
            // When the call fails, IsValid is false and Message holds the error text. When it
            // succeeds, Message holds the reply XML that is parsed below.
            ErrorsValidation errorsValidation = UBP.UtilityBillPaymentSSL(ipaddress, portno, XDocuments.GetAccountChecker(zid, hub3Account), XDocumentType.ProveraNaloga, XMLER.XmlEncoding(XDocumentType.ProveraNaloga));

            // On failure the account's number is added to the text. For example, Message "X" with
            // RedniBroj 3 becomes "X ==>  Broj naloga: 3" followed by a newline.
            if (!errorsValidation.IsValid)
                return new HUB3AccountReceived(zid,"901", errorsValidation.Message + " ==>  " + HUB3Protocol.messageAccountNo + " " + hub3Account.RedniBroj + "\n", 0.0M, 0.0M, HUB3ResponceTransactionType.CheckAccount);

            XDocument doc = new XDocument() ;

            // The reply is parsed as it came; a reply that is not well-formed XML makes XDocument.Load
            // throw, and the exception is not caught here.
            System.IO.TextReader txr = new System.IO.StringReader(errorsValidation.Message) ;
            doc = XDocument.Load(txr);

            // An error element in the reply takes precedence over a regular check reply; only its
            // first entry is used.
            XMLER.ErrorReceivedCollection errorFromXml = XMLER.ErrorReceivedFromXml(doc);

            if (errorFromXml != null)
                if (errorFromXml.ErrorReceivedArray != null)
                    if (errorFromXml.ErrorReceivedArray.Length > 0)
                        return new HUB3AccountReceived(errorFromXml.ErrorReceivedArray[0].ZID,errorFromXml.ErrorReceivedArray[0].response_code, errorFromXml.ErrorReceivedArray[0].opis, 0.0M, 0.0M, HUB3ResponceTransactionType.Error);

            // Reached only when the reply carries no error entries.
            XMLER.ProvjeraReceivedCollection provjeraReceivedFromXml = XMLER.ProvjeraReceivedFromXml(doc);

            if (provjeraReceivedFromXml != null)
                if (provjeraReceivedFromXml.ProvjeraArray != null)
                    if (provjeraReceivedFromXml.ProvjeraArray.Length > 0) {
                        // Only the first check entry is used. The account number and both fees are
                        // parsed from text through Converter.
                        return new HUB3AccountReceived( provjeraReceivedFromXml.ProvjeraArray[0].ZID
                            ,Converter.IntParserLeadingZero(provjeraReceivedFromXml.ProvjeraArray[0].redni_broj)
                            ,provjeraReceivedFromXml.ProvjeraArray[0].response_code
                            ,provjeraReceivedFromXml.ProvjeraArray[0].opis
                            ,Converter.DecimalParserLeadingZero(provjeraReceivedFromXml.ProvjeraArray[0].naknada)
                            ,Converter.DecimalParserLeadingZero(provjeraReceivedFromXml.ProvjeraArray[0].naknada_kartice)
                            ,HUB3ResponceTransactionType.CheckAccount);
                    }
            // Reached when the reply parsed as XML but had neither an error entry nor a check
            // entry.
            return new HUB3AccountReceived(zid,"902",  String.Format( messageCommuniqueErrorCheckAccount , hub3Account.RedniBroj ), 0.0M, 0.0M, HUB3ResponceTransactionType.CheckAccount);
        }

        /// <summary>
        /// Sends the void request for the whole session identified by zid, using the same
        /// send-and-parse sequence as the account check.
        /// </summary>
        private static HUB3AccountReceived OutVoiderSession(string zid, string ipaddress, int portno)
        {
            ErrorsValidation errorsValidation = UBP.UtilityBillPaymentSSL(ipaddress, portno, XDocuments.GetVoidSession(zid), XDocumentType.StornoSesije, XMLER.XmlEncoding(XDocumentType.StornoSesije));

            if (!errorsValidation.IsValid)
                return new HUB3AccountReceived(zid,"901", errorsValidation.Message, 0.0M, 0.0M, HUB3ResponceTransactionType.VoidSession);

            XDocument doc = new XDocument();

            System.IO.TextReader txr = new System.IO.StringReader(errorsValidation.Message);
            doc = XDocument.Load(txr);

            // An error entry is checked before the session-void reply, as in the other Out*
            // methods.
            XMLER.ErrorReceivedCollection errorFromXml = XMLER.ErrorReceivedFromXml(doc);

            if (errorFromXml != null)
                if (errorFromXml.ErrorReceivedArray != null)
                    if (errorFromXml.ErrorReceivedArray.Length > 0)
                        return new HUB3AccountReceived(errorFromXml.ErrorReceivedArray[0].ZID, errorFromXml.ErrorReceivedArray[0].response_code, errorFromXml.ErrorReceivedArray[0].opis, 0.0M, 0.0M, HUB3ResponceTransactionType.Error);

            XMLER.StornoSesijeReceivedCollection stornoSesijeReceivedCollection = XMLER.StornoSesijeReceivedFromXml(doc);

            if (stornoSesijeReceivedCollection != null) {
                if (stornoSesijeReceivedCollection.StornoSesijeReceivedArray != null) {
                    if (stornoSesijeReceivedCollection.StornoSesijeReceivedArray.Length > 0)
                    {
                        // The caller's zid is used here rather than a ZID from the reply.
                        return new HUB3AccountReceived(
                            zid,stornoSesijeReceivedCollection.StornoSesijeReceivedArray[0].response_code
                            , stornoSesijeReceivedCollection.StornoSesijeReceivedArray[0].opis
                            , 0.0M, 0.0M
                            , HUB3ResponceTransactionType.VoidSession);
                    }
                }
            }
            // Reached when the reply is valid XML but holds no recognized entry.
            return new HUB3AccountReceived(zid,"902",  HUB3Protocol.messageCommuniqueErrorVoidSession, 0.0M, 0.0M, HUB3ResponceTransactionType.VoidSession);
        }

        /// <summary>
        /// Sends the void request for one account of session zid and maps the first entry of the
        /// reply.
        /// </summary>
        private static HUB3AccountReceived OutVoiderAccount(HUB3Account hub3Account, string zid, string ipaddress, int portno)
        {
            ErrorsValidation errorsValidation = UBP.UtilityBillPaymentSSL(ipaddress, portno, XDocuments.GetVoidAccount(zid, hub3Account), XDocumentType.StornoNalogaSesije, XMLER.XmlEncoding(XDocumentType.StornoSesije));

            if (!errorsValidation.IsValid)
                return new HUB3AccountReceived(zid,"901", errorsValidation.Message, 0.0M, 0.0M, HUB3ResponceTransactionType.VoidAccount);

            XDocument doc = new XDocument();

            System.IO.TextReader txr = new System.IO.StringReader(errorsValidation.Message);
            doc = XDocument.Load(txr);

            // An error entry in the reply wins over a void-account entry.
            XMLER.ErrorReceivedCollection errorFromXml = XMLER.ErrorReceivedFromXml(doc);

            if (errorFromXml != null)
                if (errorFromXml.ErrorReceivedArray != null)
                    if (errorFromXml.ErrorReceivedArray.Length > 0)
                        return new HUB3AccountReceived(errorFromXml.ErrorReceivedArray[0].ZID, errorFromXml.ErrorReceivedArray[0].response_code, errorFromXml.ErrorReceivedArray[0].opis, 0.0M, 0.0M, HUB3ResponceTransactionType.Error);

            XMLER.StornoNalogaSesijeReceivedCollection stornoNalogaSesijeReceivedCollection = XMLER.StornoNalogaSesijeReceivedFromXml(doc);

            if (stornoNalogaSesijeReceivedCollection != null) {
                if (stornoNalogaSesijeReceivedCollection.StornoNalogaSesijeReceivedArray != null) {
                    if (stornoNalogaSesijeReceivedCollection.StornoNalogaSesijeReceivedArray.Length > 0){
                        // The reply's account number is parsed through Converter, while the ZID is
                        // the caller's zid.
                        return new HUB3AccountReceived(
                            zid,
                            Converter.IntParserLeadingZero(stornoNalogaSesijeReceivedCollection.StornoNalogaSesijeReceivedArray[0].redni_broj),
                            stornoNalogaSesijeReceivedCollection.StornoNalogaSesijeReceivedArray[0].response_code
                            , stornoNalogaSesijeReceivedCollection.StornoNalogaSesijeReceivedArray[0].opis
                            , 0.0M,0.0M
                            ,HUB3ResponceTransactionType.VoidAccount);
                    }
                }
            }
            return new HUB3AccountReceived(zid,"902",  String.Format( HUB3Protocol.messageCommuniqueErrorVoidAccount, hub3Account.RedniBroj ), 0.0M, 0.0M, HUB3ResponceTransactionType.VoidSession);
        }

        /// <summary>
        /// Authorizes the whole session, sending its ZID, account count and total, and maps the
        /// first authorization entry of the reply.
        /// </summary>
        private static HUB3AccountReceived OutAuthorizationSession(HUB3Session hub3Session, string ipaddress, int portno)
        {
            ErrorsValidation errorsValidation = UBP.UtilityBillPaymentSSL(ipaddress, portno, XDocuments.GetAuthorization(hub3Session.ZID.ZID, hub3Session.GetKomadaNaloga(), hub3Session.GetTotalAsString()), XDocumentType.IzvrsenjeSesije, XMLER.XmlEncoding(XDocumentType.IzvrsenjeSesije));

            if (!errorsValidation.IsValid)
                return new HUB3AccountReceived(hub3Session.ZID.ZID,"901", errorsValidation.Message, 0.0M, 0.0M, HUB3ResponceTransactionType.AuthorizeSession);

            XDocument doc = new XDocument();

            System.IO.TextReader txr = new System.IO.StringReader(errorsValidation.Message);
            doc = XDocument.Load(txr);

            // An error entry in the reply is returned before the authorization entry is looked at.
            XMLER.ErrorReceivedCollection errorFromXml = XMLER.ErrorReceivedFromXml(doc);

            if (errorFromXml != null)
                if (errorFromXml.ErrorReceivedArray != null)
                    if (errorFromXml.ErrorReceivedArray.Length > 0)
                        return new HUB3AccountReceived(errorFromXml.ErrorReceivedArray[0].ZID, errorFromXml.ErrorReceivedArray[0].response_code, errorFromXml.ErrorReceivedArray[0].opis, 0.0M, 0.0M, HUB3ResponceTransactionType.Error);

            XMLER.IzvrsenjeSesijeReceivedCollection izvrsenjeSesijeReceivedFromXml = XMLER.IzvrsenjeSesijeReceivedFromXml(doc);

            if (izvrsenjeSesijeReceivedFromXml != null) {
                if (izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray != null) {
                    if (izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray.Length > 0){
                        // This overload also carries the reply's reference mark, count of accounts
                        // and amount, parsed from text, for HUB3Session.SetAuthorized to store.
                        return new HUB3AccountReceived(izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].ZID
                            ,izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].response_code
                            , izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].opis
                            , 0.0M, 0.0M
                            ,izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].referentna_oznaka
                            ,Converter.IntParserLeadingZero(izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].komada_naloga)
                            ,Converter.DecimalParserLeadingZero(izvrsenjeSesijeReceivedFromXml.IzvrsenjeSesijeReceivedArray[0].iznos_naloga)
                            ,HUB3ResponceTransactionType.AuthorizeSession);
                    }
                }
            }
            // Reached when the reply holds neither an error entry nor an authorization entry.
            return new HUB3AccountReceived(hub3Session.ZID.ZID,"902",  HUB3Protocol.messageCommuniqueErrorAuthotizationSession, 0.0M, 0.0M, HUB3ResponceTransactionType.AuthorizeSession);
        }

        /// <summary>
        /// Sends an echo request for zid and maps the first echo entry of the reply.
        /// </summary>
        private static HUB3AccountReceived OutEchoTest(string zid, string ipaddress, int portno )
        {
            ErrorsValidation errorsValidation = UBP.UtilityBillPaymentSSL( ipaddress, portno, XDocuments.GetEcho( zid ), XDocumentType.EchoTest, XMLER.XmlEncoding( XDocumentType.EchoTest ) );
  
            if (!errorsValidation.IsValid)
                return new HUB3AccountReceived( zid, "901", errorsValidation.Message, 0.0M, 0.0M, HUB3ResponceTransactionType.Echo);

            XDocument doc = new XDocument();

            System.IO.TextReader txr = new System.IO.StringReader(errorsValidation.Message);
            doc = XDocument.Load(txr);

            // As in the other Out* methods, an error entry is checked before the echo entry.
            XMLER.ErrorReceivedCollection errorFromXml = XMLER.ErrorReceivedFromXml( doc );

            if ( errorFromXml != null )
                if ( errorFromXml.ErrorReceivedArray != null )
                    if ( errorFromXml.ErrorReceivedArray.Length > 0 )
                        return new HUB3AccountReceived(errorFromXml.ErrorReceivedArray[0].ZID, errorFromXml.ErrorReceivedArray[0].response_code, errorFromXml.ErrorReceivedArray[0].opis, 0.0M, 0.0M, HUB3ResponceTransactionType.Error);

            XMLER.EchoTestReceivedCollection echoTestReceivedCollection = XMLER.EchoTestReceivedFromXml( doc );

            if ( echoTestReceivedCollection != null ) {
                if ( echoTestReceivedCollection.EchoTestArray != null ) {
                    if ( echoTestReceivedCollection.EchoTestArray.Length > 0 ){
                        // The ZID here is taken from the reply, not from the caller.
                        return new HUB3AccountReceived(echoTestReceivedCollection.EchoTestArray[0].ZID,echoTestReceivedCollection.EchoTestArray[0].response_code
                            , echoTestReceivedCollection.EchoTestArray[0].opis
                            , 0.0M, 0.0M, HUB3ResponceTransactionType.Echo );
                    }
                }
            }
            // Reached when the reply is valid XML but carries no recognized entry.
            return new HUB3AccountReceived( zid, "902", HUB3Protocol.messageCommuniqueErrorEchoTest, 0.0M, 0.0M, HUB3ResponceTransactionType.Echo );
        }

        /// <summary>
        /// Builds a result that carries the success code with the Error transaction type.
        /// </summary>
        private static HUB3AccountReceived OutError(string zid)
        {
            return new HUB3AccountReceived(zid, responceCodeOk, "Uspešno", 0.0M, 0.0M, HUB3ResponceTransactionType.Error );
        }

        private enum AlignmentType
        {
            Left,
            Right
        }

        /// <summary>
        /// Pads text with spaces to size characters. Left alignment pads on the right, and every
        /// other value pads on the left. Text already size characters or longer comes back
        /// unchanged, so "ab" with size 4 becomes "ab  " for Left and "  ab" for Right.
        /// </summary>
        private string AlignmentWithBlanks(string text,int size, AlignmentType alignmentType)
        {
            char fillingCharacter = ' ';

            switch (alignmentType)
            {
                case AlignmentType.Left:
                    return text.PadRight(size, fillingCharacter);

                default:
                    return text.PadLeft(size, fillingCharacter);
            }
        }

    }
}
