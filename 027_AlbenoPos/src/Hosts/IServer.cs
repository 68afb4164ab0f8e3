/*
 * Contract for back-end calls covering baskets, documents, returns (Back), advances, receipt
 * numbering, tickets, payment-terminal logs and refunds. Nearly every operation returns an Errors
 * value. Many operations take a collection the caller creates, such as Search.ResultCollection,
 * BackCollection, or lists of PaymentInfo or AuthorizationReponse, instead of returning data. The
 * same context arguments recur: unit, sector and lang, and often year and user.
 */
using System.CodeDom.Compiler;
using System.Web.Services;
using Albeno.Pos.Configuration;
namespace Albeno.Pos.Hosts;

    using Albeno.Pos.UI.Forms;
    using Search = Albeno.Pos.Search;
    using Basket = Albeno.Pos.Basket;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;





    internal interface IServer {

        /// <summary>
        /// Unlike most members this returns void, so no Errors value reports its outcome.
        /// </summary>
        void Adapters(AdapterCollection adapters);

        /// <summary>
        /// Identifies the document by point, receipt and model. The overload below identifies it by
        /// documentId instead, and adds payments, sector and maxDupd.
        /// </summary>
        Errors Back(BackCollection backs, int point, long receipt, int model, int unit, int lang);

        Errors Back(BackCollection backs, IList<PaymentInfo> payments, int point, long documentId, int unit, int lang, int sector, DateTime maxDupd);

        /// <summary>
        /// BackCheck and BackFinish take the same documentId, unit and lang as the documentId-based
        /// Back. BackFinish adds user, pointId and a backsGuid.
        /// </summary>
        Errors BackCheck(long documentId, int unit, int lang, DateTime maxDupd);

        Errors BackFinish(long documentId, int unit, int lang, int user, int pointId, Guid backsGuid);

        /// <summary>
        /// Basket is heavily overloaded, so argument types alone pick the operation. With a results
        /// collection and three ints, a fifth string argument selects this overload, and a fifth
        /// long selects the documentno overload. For example, (results, 1, 2, 3, "X", 5L) binds to
        /// the comment-and-documentno form, while (results, 1, 2, 3, 5L, "X") binds to the
        /// documentno-and-documentType form.
        /// </summary>
        Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string documentType);
        
        Errors Basket(Basket basket, string documentTypeCode, int unit, int sector, int lang, int year, int user, Guid guidReceipt, string parameterDocHelper);

        Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, CartContext cartContext);

        /// <summary>
        /// Names the header and detail stored procedures explicitly, as the Basket-taking Employee
        /// overload also does.
        /// </summary>
        Errors Basket(Basket basket, int unit, int sector, int lang, int year, int user, string comment, int partner, string storedprocedureHeader, string storedprocedureDetails);

        Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, int partner, bool includeAll);

        Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno);

        Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, long documentno, string documentType);
        
        /// <summary>
        /// The overloads taking an int ptr and an IWposDocument2ReceiptLink differ only by an added
        /// documentTypeCode and an explicit stored procedure name.
        /// </summary>
        Errors Basket(int ptr, IWposDocument2ReceiptLink documentLink);

        Errors Basket(Search.ResultCollection results, int unit, int sector, int lang, string comment, long documentno);

        Errors Basket(Basket basket, int unit, int ptr);

        Errors Basket(int ptr, string documentTypeCode, IWposDocument2ReceiptLink documentLink);

        Errors Basket(int ptr,string documentTypeCode, string storedprocedure, IWposDocument2ReceiptLink documentLink);

        /// <summary>
        /// ptr is a long here and in Drop, an int in several Basket overloads, and a string in the
        /// Ptr property. Values above Int32.MaxValue fit only the long forms.
        /// </summary>
        Errors BasketWpos(long ptr, int unit);

        Errors BasketWpos(BasketWpos basket, int unit, int sector, int sector2, int year, int user);

        Errors GetDocument(Search.ResultCollection result, IDictionary<int, decimal> results, int unitCode, string documentAlphaCode, long documentNumber);

        void Drop(long ptr, int unit);

        /// <summary>
        /// Returns a bool rather than Errors, and takes the receipt as a decimal.
        /// </summary>
        bool Gratis(int unit, decimal receipt);

        /// <summary>
        /// next is passed by ref, so the caller must pass an assigned variable, and the call can
        /// both read and overwrite it.
        /// </summary>
        Errors ReceiptNext(int unit, int sector, int point, ref long next);

        /// <summary>
        /// The last flag shares its name with the StaticItemType key
        /// UnconditionalServerWorkRegistrationCheck.
        /// </summary>
        Errors Ticket(Ticket ticket, string password, int point, string localdatabaseConnection, bool unconditionalServerWorkRegistrationCheck);

        Errors DocumentFiscalPrint(long ptr, bool check);

        /// <summary>
        /// One overload fills results from parameterSearch and a short searchType. The other takes
        /// a Basket, idemployee, named stored procedures and a document link.
        /// </summary>
        Errors Employee(Search.ResultCollection results, int unit, int lang, string parameterSearch, short searchType);
        Errors Employee(Basket basket, int unit, int sector, int lang, int year, int user, int idemployee, string storedprocedureHeader, string storedprocedureDetails, string comment, IWposDocument2ReceiptLink documentLink);

        Errors BasketExport(Basket basket, int unit, int sector, int lang, int year, int user, string comment, string documentTypeCode);

        /// <summary>
        /// Takes a DocumentReceiptHeader and a list of items instead of a Basket, plus a
        /// ThermalPrinter GenerateFiscalizationParameter.
        /// </summary>
        Errors Basket(DocumentReceiptHeader header, IList<DocumentReceiptItem> items, string comment, int fkPartner, int user, int unit, int lang, Albeno.Pos.Devices.ThermalPrinter.GenerateFiscalizationParameter generateFiscalizationParameter);

        /// <summary>
        /// Advances and AdvanceItems pair with AdvancesFiscals and AdvanceFiscalsItems. The fiscal
        /// variants add a ProcessAdvancesType model and a maxDupd respectively.
        /// </summary>
        Errors Advances(Search.ResultCollection results, int unit, int lang, int sector, int partner);

        Errors AdvanceItems(AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno);

        Errors AdvancesFiscals(Search.ResultCollection results, int unit, int lang, int sector, int partner, ProcessAdvancesType model);

        Errors AdvanceFiscalsItems(AdvanceItemCollection advanceItemCollection, int unit, int lang, long documentno, DateTime maxDupd);

        /// <summary>
        /// Both finishing calls take the same IAdvancesFiscalsFinish, and the Finals call also
        /// takes IDocumentFlagParameters.
        /// </summary>
        Errors AdvancesFiscalsFinish(IAdvancesFiscalsFinish fiscalsFinish);

        Errors AdvancesFiscalsFinals(IAdvancesFiscalsFinish fiscalsFinish, IDocumentFlagParameters flagParameters);

        Errors PartnerDays(BasketWpos basket, int unit, int partner);

        /// <summary>
        /// Takes two Guid and helper pairs, one for the receipt and one for the void receipt.
        /// </summary>
        Errors GetRacunZaglavljeProfitAppOnBacks(System.Guid receipt, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsHelper, System.Guid voidReceiptGuid, Albeno.Pos.ProfitApp.BacksLocalHelperProfitAppBase backsVoidHelper);

        /// <summary>
        /// These log calls take caller-created lists. GetPosCloseDayDetailsLog takes a single
        /// AuthorizationReponse, and the TID variant takes a list of strings.
        /// </summary>
        Errors GetPosTransactionLog(PosTransactionPrintLogParameters logParameters, System.Collections.Generic.List<Albeno.Pos.Devices.AuthorizationReponse> reponses);

        Errors GetPosCloseDayHeaderLog(PosTransactionPrintLogParameters logParameters, System.Collections.Generic.List<Albeno.Pos.Devices.AuthorizationReponse> reponses);

        Errors GetPosCloseDayDetailsLog(Albeno.Pos.Devices.AuthorizationReponse reponses);

        Errors GetPosTransactionTidLog(PosTransactionPrintLogParameters logParameters, System.Collections.Generic.List<string> tidList);

        Errors GetAvailableSectorRefund(Search.ResultCollection results, int unit, int sector, int lang);

        Errors GetAvailableDocumentsRefund(Search.ResultCollection results, int unit, int sector, int lang);

        /// <summary>
        /// Refunds mirror Back: this takes the same BackCollection and PaymentInfo list, and
        /// SetDocumentRefundFinish takes a backsGuid as BackFinish does.
        /// </summary>
        Errors GetDocumentRefund(BackCollection backs, IList<PaymentInfo> payments, int unit, int lang, long documentId);

        Errors SetDocumentRefundFinish(long documentId, int unit, int lang, Guid backsGuid);
        
        string Ptr { get; }

        /// <summary>
        /// Typed as uint, so the count can never be negative.
        /// </summary>
        uint Tickets { get; }
    }
