/*
 * Sends instant-payment authorizations, reversals and status checks as XML over HTTP, and maps
 * each XML reply into a typed response object. InitializePaths has to run first. It stores the SQL
 * connection string, sets the three relative endpoint paths and reads the service base address
 * from a configuration table; until a non-blank address is loaded, every operation returns a fixed
 * error with HttpStatusCode.Unused. Each operation builds a request document, posts it
 * synchronously with a fresh HttpClient and parses the reply, and any exception becomes a response
 * with an approximated HTTP status. When an authorization times out, the transaction identity is
 * queued as a JSON payload through a stored procedure, and a technical reversal is sent at once if
 * queuing fails. The nested Base class and its subclasses hold the parsed fields and derive IsOK
 * and ResponseDescription; PaymentReturnRequest is the queued payload that DeserializePayload
 * restores.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace InstantPaymentHelperUtil
{
  /// <summary>
  /// Every member is static, so configuration is shared by all callers in the process, and one
  /// InitializePaths call configures all later requests.
  /// </summary>
  public class InstantPaymentHelper
  {
    /// <summary>
    /// Request timeout in milliseconds: 100000 (100 s) until SetTimeout changes it. It is read when
    /// each new HttpClient is created, so a change applies to the next call, not to one already
    /// running.
    /// </summary>
    private static int Timeout = 100000;

    /// <summary>
    /// Absolute service address loaded from the database by InitializePaths. If it is null or
    /// blank, each public operation returns early without any network traffic.
    /// </summary>
    private static string BasePath { get; set; }

    /// <summary>
    /// Relative endpoint path, resolved against BasePath through HttpClient.BaseAddress under
    /// standard URI rules. For example, a base ending in "/api/" plus "instantPayment" targets
    /// ".../api/instantPayment", while a base without the trailing slash has its last segment
    /// replaced.
    /// </summary>
    private static string RequestToPayPath { get; set; }
    private static string PaymentReturnPath { get; set; }
    private static string CheckCreditTransferStatusPath { get; set; }

    /// <summary>
    /// Used by InsertPayloadForRetry; InitializePaths sets it and reads BasePath with the same
    /// string.
    /// </summary>
    private static string SqlConnectionString { get; set; }

    /// <summary>
    /// Authorizes a payment for a scanned QR code. Transport and parse failures do not escape; they
    /// become a response whose ErrorMessage holds the exception text and whose httpStatusCode is
    /// chosen by the catch blocks.
    /// </summary>
    public static InstantPaymentHelper.RequestPayResponse RequestToPay(
      string TerminalID,
      string MerchantID,
      string CashRegisterID,
      DateTime TransactionDateTime,
      string TransactionID,
      Decimal TransactionAmount,
      string QRCode)
    {
      // A blank base address means the configuration lookup did not run or found nothing;
      // returning here keeps new Uri from throwing on a null or empty string.
      if (string.IsNullOrWhiteSpace(InstantPaymentHelper.BasePath))
        return new InstantPaymentHelper.RequestPayResponse("Putanja servisa nije popunjena", HttpStatusCode.Unused);
      using (HttpClient httpClient = new HttpClient())
      {
        // An exceeded timeout surfaces as a canceled task inside an AggregateException, which the
        // first catch maps to RequestTimeout.
        httpClient.Timeout = TimeSpan.FromMilliseconds(InstantPaymentHelper.Timeout);
        httpClient.BaseAddress = new Uri(InstantPaymentHelper.BasePath);
        httpClient.DefaultRequestHeaders.Accept.Clear();
        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
        // Fixed number format with "." as decimal separator and no grouping, so the amount text
        // never depends on the machine culture.
        NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
        numberFormatInfo.NumberDecimalSeparator = ".";
        numberFormatInfo.NumberGroupSeparator = "";
        // Example: a time of 14:05:09 gives "14:05:09" (TimeSpan "hh" is the hour component,
        // 0-23), and an amount of 1234.567 with "n2" gives "1234.57". The date element keeps only
        // the date part, formatted yyyy-MM-dd.
        XDocument xdocument = new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement("instant_payment_req", new XElement("type", "AUTH"), new XElement("tid", TerminalID), new XElement("mid", MerchantID), new XElement("ecr_id", CashRegisterID), new XElement("date", TransactionDateTime.Date.ToString("yyyy-MM-dd")), new XElement("time", TransactionDateTime.TimeOfDay.ToString("hh\\:mm\\:ss")), new XElement("tran_id", TransactionID), new XElement("amount", TransactionAmount.ToString("n2", numberFormatInfo)), new XElement("qr_code", QRCode)));
        // XDocument.ToString omits the declaration, so it is prepended by hand to send a complete
        // XML text.
        StringContent stringContent = new StringContent(xdocument.Declaration.ToString() + xdocument.ToString(), Encoding.UTF8, "application/xml");
        // Stays Unused if the failure happens before a reply arrives; the catch blocks report this
        // value unless they override it.
        HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
        try
        {
          // .Result blocks the calling thread and wraps task faults in AggregateException, which
          // is why the first catch handles that type.
          HttpResponseMessage result = httpClient.PostAsync(InstantPaymentHelper.RequestToPayPath, stringContent).Result;
          string xml = result.Content.ReadAsStringAsync().Result;
          // The status is recorded before parsing, so a malformed body still reports the real
          // status in the catch blocks.
          httpStatusCode = result.StatusCode;
          // A body that is not XML throws here with an ordinary exception, not an
          // AggregateException, and ends in the general catch with the status already captured.
          xdocument = XDocument.Parse(xml, LoadOptions.SetLineInfo);
          // Both branches read the same elements, so success and error replies are parsed
          // identically. Each field is the first element of that name anywhere in the reply, at
          // any nesting depth. IsOK later judges the outcome from httpStatusCode and resp_code.
          InstantPaymentHelper.RequestPayResponse requestPayResponse = !result.IsSuccessStatusCode ? new InstantPaymentHelper.RequestPayResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("amount").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault()) : new InstantPaymentHelper.RequestPayResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("amount").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault());
          // The full constructors do not take the status, so it is assigned afterwards; without
          // this, IsOK would always be false.
          requestPayResponse.httpStatusCode = result.StatusCode;
          // When the reply's error_message is SERVER_TIMEOUT, the transaction identity is queued
          // as operation type 8. If the stored procedure call fails, a TECH_REVERSAL is sent
          // immediately and its result is discarded. ReturnType is never set and is serialized as
          // null, because default values are included.
          if (requestPayResponse.ErrorMessage == "SERVER_TIMEOUT" && !InstantPaymentHelper.InsertPayloadForRetry(JsonConvert.SerializeObject(new InstantPaymentHelper.PaymentReturnRequest()
            {
              CashRegisterID = CashRegisterID,
              MerchantID = MerchantID,
              TerminalID = TerminalID,
              TransactionDateTime = TransactionDateTime,
              TransactionID = TransactionID
            }, new JsonSerializerSettings()
            {
              DefaultValueHandling = DefaultValueHandling.Include,
              DateFormatHandling = DateFormatHandling.IsoDateFormat
            }), 8))
            InstantPaymentHelper.SystemPaymentReturn(TerminalID, MerchantID, CashRegisterID, TransactionDateTime, TransactionID);
          // This response is returned whether or not the retry insert succeeded. A failed insert
          // is followed by a direct technical reversal.
          return requestPayResponse;
        }
        catch (AggregateException ex)
        {
          // Flatten unwraps nested AggregateExceptions, so InnerException is the first underlying
          // cause, such as an HttpRequestException or a TaskCanceledException.
          AggregateException aggregateException = ex.Flatten();
          InstantPaymentHelper.RequestPayResponse requestPayResponse = new InstantPaymentHelper.RequestPayResponse(aggregateException.Message);
          requestPayResponse.httpStatusCode = httpStatusCode;
          // Matching relies on the exact English exception texts. Any other text, such as a
          // localized message, leaves httpStatusCode as it was recorded before the failure.
          switch (aggregateException.InnerException.Message)
          {
            case "An error occurred while sending the request.":
              // The request could not be sent (for example, a connection failure), so it is
              // reported as 503.
              requestPayResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
              break;
            case "A task was canceled.":
              // A cancellation here comes from the HttpClient timeout, so the same
              // queue-or-reverse step runs as for a SERVER_TIMEOUT reply.
              requestPayResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
              if (!InstantPaymentHelper.InsertPayloadForRetry(JsonConvert.SerializeObject(new InstantPaymentHelper.PaymentReturnRequest()
              {
                CashRegisterID = CashRegisterID,
                MerchantID = MerchantID,
                TerminalID = TerminalID,
                TransactionDateTime = TransactionDateTime,
                TransactionID = TransactionID
              }, new JsonSerializerSettings()
              {
                DefaultValueHandling = DefaultValueHandling.Include,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
              }), 8))
                InstantPaymentHelper.SystemPaymentReturn(TerminalID, MerchantID, CashRegisterID, TransactionDateTime, TransactionID);
              break;
          }
          return requestPayResponse;
        }
        catch (Exception ex)
        {
          // Any other exception, mainly XML parsing of the reply, keeps its own message as
          // ErrorMessage.
          InstantPaymentHelper.RequestPayResponse requestPayResponse = new InstantPaymentHelper.RequestPayResponse(ex.Message);
          // Only a 404 reply whose exception text starts with that parser prefix is reported as
          // 503. Every other case keeps the captured status, which is Unused if no reply was
          // received.
          if (httpStatusCode == HttpStatusCode.NotFound)
            requestPayResponse.httpStatusCode = !ex.Message.StartsWith("Unexpected character encountered while parsing value: <") ? httpStatusCode : HttpStatusCode.ServiceUnavailable;
          else
            requestPayResponse.httpStatusCode = httpStatusCode;
          return requestPayResponse;
        }
      }
    }

    /// <summary>
    /// Reversal requested by the user; it differs from SystemPaymentReturn only in the type element
    /// that is sent.
    /// </summary>
    public static InstantPaymentHelper.PaymentReturnResponse UserPaymentReturn(
      string TerminalID,
      string MerchantID,
      string CashRegisterID,
      DateTime TransactionDateTime,
      string TransactionID)
    {
      return InstantPaymentHelper.PaymentReturn("USER_REVERSAL", TerminalID, MerchantID, CashRegisterID, TransactionDateTime, TransactionID);
    }

    /// <summary>
    /// Technical reversal. RequestToPay also calls it after a timeout when queuing the retry
    /// payload fails.
    /// </summary>
    public static InstantPaymentHelper.PaymentReturnResponse SystemPaymentReturn(
      string TerminalID,
      string MerchantID,
      string CashRegisterID,
      DateTime TransactionDateTime,
      string TransactionID)
    {
      return InstantPaymentHelper.PaymentReturn("TECH_REVERSAL", TerminalID, MerchantID, CashRegisterID, TransactionDateTime, TransactionID);
    }

    /// <summary>
    /// Shared reversal call, with the same request, parsing and error mapping as RequestToPay. The
    /// reversal_req body carries no amount, and no retry queuing happens on timeout. It is
    /// protected, so outside the class it is reached only through the two public wrappers.
    /// </summary>
    protected static InstantPaymentHelper.PaymentReturnResponse PaymentReturn(
      string ReturnType,
      string TerminalID,
      string MerchantID,
      string CashRegisterID,
      DateTime TransactionDateTime,
      string TransactionID)
    {
      if (string.IsNullOrWhiteSpace(InstantPaymentHelper.BasePath))
        return new InstantPaymentHelper.PaymentReturnResponse("Putanja servisa nije popunjena", HttpStatusCode.Unused);
      using (HttpClient httpClient = new HttpClient())
      {
        httpClient.Timeout = TimeSpan.FromMilliseconds(InstantPaymentHelper.Timeout);
        httpClient.BaseAddress = new Uri(InstantPaymentHelper.BasePath);
        httpClient.DefaultRequestHeaders.Accept.Clear();
        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
        NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
        numberFormatInfo.NumberDecimalSeparator = ".";
        numberFormatInfo.NumberGroupSeparator = "";
        // ReturnType fills the type element, and this value is the only thing that tells a user
        // reversal from a technical one in the request.
        XDocument xdocument = new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement("reversal_req", new XElement("type", ReturnType), new XElement("tid", TerminalID), new XElement("mid", MerchantID), new XElement("ecr_id", CashRegisterID), new XElement("date", TransactionDateTime.Date.ToString("yyyy-MM-dd")), new XElement("time", TransactionDateTime.TimeOfDay.ToString("hh\\:mm\\:ss")), new XElement("tran_id", TransactionID)));
        StringContent stringContent = new StringContent(xdocument.Declaration.ToString() + xdocument.ToString(), Encoding.UTF8, "application/xml");
        HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
        try
        {
          HttpResponseMessage result = httpClient.PostAsync(InstantPaymentHelper.PaymentReturnPath, stringContent).Result;
          string xml = result.Content.ReadAsStringAsync().Result;
          httpStatusCode = result.StatusCode;
          xdocument = XDocument.Parse(xml, LoadOptions.SetLineInfo);
          // Same element-by-name parsing as RequestToPay, without the amount element.
          InstantPaymentHelper.PaymentReturnResponse paymentReturnResponse = !result.IsSuccessStatusCode ? new InstantPaymentHelper.PaymentReturnResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault()) : new InstantPaymentHelper.PaymentReturnResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault());
          paymentReturnResponse.httpStatusCode = result.StatusCode;
          return paymentReturnResponse;
        }
        catch (AggregateException ex)
        {
          AggregateException aggregateException = ex.Flatten();
          InstantPaymentHelper.PaymentReturnResponse paymentReturnResponse = new InstantPaymentHelper.PaymentReturnResponse(aggregateException.Message);
          paymentReturnResponse.httpStatusCode = httpStatusCode;
          // Same exception-text mapping as RequestToPay: a send failure gives 503, a timeout gives
          // 408, and other texts keep the recorded status.
          if (aggregateException.InnerException.Message == "An error occurred while sending the request.")
            paymentReturnResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
          else if (aggregateException.InnerException.Message == "A task was canceled.")
            paymentReturnResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
          return paymentReturnResponse;
        }
        catch (Exception ex)
        {
          InstantPaymentHelper.PaymentReturnResponse paymentReturnResponse = new InstantPaymentHelper.PaymentReturnResponse(ex.Message);
          if (httpStatusCode == HttpStatusCode.NotFound)
            paymentReturnResponse.httpStatusCode = !ex.Message.StartsWith("Unexpected character encountered while parsing value: <") ? httpStatusCode : HttpStatusCode.ServiceUnavailable;
          else
            paymentReturnResponse.httpStatusCode = httpStatusCode;
          return paymentReturnResponse;
        }
      }
    }

    /// <summary>
    /// Queries the service for an earlier transaction, identified by terminal, merchant, register,
    /// date, time and transaction ID. It uses the same post, parse and error mapping as the
    /// reversal call.
    /// </summary>
    public static InstantPaymentHelper.CheckCreditTransferStatusResponse CheckCreditTransferStatus(
      string TerminalID,
      string MerchantID,
      string CashRegisterID,
      DateTime TransactionDateTime,
      string TransactionID)
    {
      if (string.IsNullOrWhiteSpace(InstantPaymentHelper.BasePath))
        return new InstantPaymentHelper.CheckCreditTransferStatusResponse("Putanja servisa nije popunjena", HttpStatusCode.Unused);
      using (HttpClient httpClient = new HttpClient())
      {
        httpClient.Timeout = TimeSpan.FromMilliseconds(InstantPaymentHelper.Timeout);
        httpClient.BaseAddress = new Uri(InstantPaymentHelper.BasePath);
        httpClient.DefaultRequestHeaders.Accept.Clear();
        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
        NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
        numberFormatInfo.NumberDecimalSeparator = ".";
        numberFormatInfo.NumberGroupSeparator = "";
        // The type is fixed to STATUS_CHECK and no amount is sent.
        XDocument xdocument = new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement("status_check_req", new XElement("type", "STATUS_CHECK"), new XElement("tid", TerminalID), new XElement("mid", MerchantID), new XElement("ecr_id", CashRegisterID), new XElement("date", TransactionDateTime.Date.ToString("yyyy-MM-dd")), new XElement("time", TransactionDateTime.TimeOfDay.ToString("hh\\:mm\\:ss")), new XElement("tran_id", TransactionID)));
        StringContent stringContent = new StringContent(xdocument.Declaration.ToString() + xdocument.ToString(), Encoding.UTF8, "application/xml");
        HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
        try
        {
          HttpResponseMessage result = httpClient.PostAsync(InstantPaymentHelper.CheckCreditTransferStatusPath, stringContent).Result;
          string xml = result.Content.ReadAsStringAsync().Result;
          httpStatusCode = result.StatusCode;
          xdocument = XDocument.Parse(xml, LoadOptions.SetLineInfo);
          // The status reply is parsed like a reversal reply; resp_code and
          // creditTransferIdentificator carry the result back to the caller.
          InstantPaymentHelper.CheckCreditTransferStatusResponse transferStatusResponse = !result.IsSuccessStatusCode ? new InstantPaymentHelper.CheckCreditTransferStatusResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault()) : new InstantPaymentHelper.CheckCreditTransferStatusResponse(xdocument.Descendants("type").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("mid").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("ecr_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("date").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("time").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("tran_id").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("resp_code").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("creditTransferIdentificator").FirstOrDefault<XElement>().GetValueOrDefault(), xdocument.Descendants("error_message").FirstOrDefault<XElement>().GetValueOrDefault());
          transferStatusResponse.httpStatusCode = result.StatusCode;
          return transferStatusResponse;
        }
        catch (AggregateException ex)
        {
          AggregateException aggregateException = ex.Flatten();
          InstantPaymentHelper.CheckCreditTransferStatusResponse transferStatusResponse = new InstantPaymentHelper.CheckCreditTransferStatusResponse(aggregateException.Message);
          transferStatusResponse.httpStatusCode = httpStatusCode;
          if (aggregateException.InnerException.Message == "An error occurred while sending the request.")
            transferStatusResponse.httpStatusCode = HttpStatusCode.ServiceUnavailable;
          else if (aggregateException.InnerException.Message == "A task was canceled.")
            transferStatusResponse.httpStatusCode = HttpStatusCode.RequestTimeout;
          return transferStatusResponse;
        }
        catch (Exception ex)
        {
          InstantPaymentHelper.CheckCreditTransferStatusResponse transferStatusResponse = new InstantPaymentHelper.CheckCreditTransferStatusResponse(ex.Message);
          if (httpStatusCode == HttpStatusCode.NotFound)
            transferStatusResponse.httpStatusCode = !ex.Message.StartsWith("Unexpected character encountered while parsing value: <") ? httpStatusCode : HttpStatusCode.ServiceUnavailable;
          else
            transferStatusResponse.httpStatusCode = httpStatusCode;
          return transferStatusResponse;
        }
      }
    }

    /// <summary>
    /// Restores a payload queued by InsertPayloadForRetry. Operation type 8 is the only supported
    /// type and yields a PaymentReturnRequest; any other value throws NotSupportedException. The
    /// serializer settings mirror those used when queuing, so the ISO-formatted date round-trips.
    /// </summary>
    public static object DeserializePayload(string payload, byte tipOperacije)
    {
      if (tipOperacije == 8)
        return JsonConvert.DeserializeObject<InstantPaymentHelper.PaymentReturnRequest>(payload, new JsonSerializerSettings()
        {
          DefaultValueHandling = DefaultValueHandling.Include,
          DateFormatHandling = DateFormatHandling.IsoDateFormat
        });
      throw new NotSupportedException("Nije podrzan tip operacije");
    }

    /// <summary>
    /// Writes a retry record through a stored procedure and reports success as a bool instead of
    /// throwing, so callers can fall back to a direct reversal. Any exception inside the try,
    /// including a failed Open, returns false.
    /// </summary>
    private static bool InsertPayloadForRetry(
      string stringPayload,
      byte tipOperacije,
      string stringPayload2 = null,
      int RetryCount = 0,
      bool Finished = false)
    {
      using (SqlConnection connection = new SqlConnection(InstantPaymentHelper.SqlConnectionString))
      {
        using (SqlCommand sqlCommand = new SqlCommand("sp_InsertLayaltyTransactionForRetry", connection))
        {
          try
          {
            connection.Open();
            sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // A size of -1 declares nvarchar(max), so a payload of any length fits.
            sqlCommand.Parameters.Add("@Payload", System.Data.SqlDbType.NVarChar, -1).Value = stringPayload;
            sqlCommand.Parameters.Add("@TipOperacije", System.Data.SqlDbType.TinyInt).Value = tipOperacije;
            // A parameter whose Value is null is treated as not supplied, so DBNull is assigned to
            // pass an explicit SQL NULL.
            if (stringPayload2 == null)
              sqlCommand.Parameters.Add("@Payload2", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
            else
              sqlCommand.Parameters.Add("@Payload2", System.Data.SqlDbType.NVarChar).Value = stringPayload2;
            // The callers here pass only the payload and type, so new records start with
            // RetryCount 0 and Finished false.
            sqlCommand.Parameters.Add("@RetryCount", System.Data.SqlDbType.Int).Value = RetryCount;
            sqlCommand.Parameters.Add("@Finished", System.Data.SqlDbType.Bit).Value = Finished;
            sqlCommand.ExecuteNonQuery();
            connection.Close();
            return true;
          }
          catch
          {
            return false;
          }
          finally
          {
            // Closes the connection on the failure path. On success it was already closed inside
            // the try, and the using blocks dispose it either way.
            if (connection.State != ConnectionState.Closed)
              connection.Close();
          }
        }
      }
    }

    /// <summary>
    /// Must run before any operation. It stores the connection string, sets the endpoint paths and
    /// loads BasePath. A failed lookup is swallowed and leaves BasePath unchanged; on first use
    /// that means null, so every operation returns the early error.
    /// </summary>
    public static void InitializePaths(bool TestMode, string sqlconnection)
    {
      InstantPaymentHelper.SqlConnectionString = sqlconnection;
      // Both modes assign the same three relative paths.
      if (!TestMode)
      {
        InstantPaymentHelper.RequestToPayPath = "instantPayment";
        InstantPaymentHelper.PaymentReturnPath = "reversal";
        InstantPaymentHelper.CheckCreditTransferStatusPath = "statusCheck";
      }
      else
      {
        InstantPaymentHelper.RequestToPayPath = "instantPayment";
        InstantPaymentHelper.PaymentReturnPath = "reversal";
        InstantPaymentHelper.CheckCreditTransferStatusPath = "statusCheck";
      }
      try
      {
        // Reads the first active configuration row with FK_StaticneStavke = 6576, ordered by
        // Pk_Id. isnull turns a NULL parameter into an empty string, which the operations treat as
        // a missing address.
        string cmdText = "SELECT top 1 isnull(sssk.Parametar1,'') AS KonfiguracijaSS FROM s_StaticneStavkeKonfiguracija AS sssk INNER JOIN s_StaticneStavke AS sss ON sss.Pk_Id = sssk.FK_StaticneStavke WHERE sss.S_Neaktivan = 0 AND sssk.Neaktivnost = 0 AND sssk.FK_StaticneStavke = 6576 ORDER BY sssk.Pk_Id";
        using (SqlConnection sqlConnection = new SqlConnection(sqlconnection))
        {
          using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
          {
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandTimeout = 30;
            sqlConnection.Open();
            // ExecuteScalar returns null when no row matches, and the as cast keeps that null
            // instead of throwing.
            InstantPaymentHelper.BasePath =  sqlCommand.ExecuteScalar() as string;
            sqlConnection.Close();
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Changes the timeout for all later calls in the process. A running call keeps its value,
    /// because each call builds its own client.
    /// </summary>
    public static void SetTimeout(int timeout) => InstantPaymentHelper.Timeout = timeout;

    /// <summary>
    /// Common response fields. The full constructor parses the reply fields. The two short
    /// constructors set only the error and, optionally, the status; they leave ResponseCode null,
    /// so IsOK is false, and leave nfi and dfi null.
    /// </summary>
    public class Base
    {
      public Base(
        string RequestResponseType,
        string TerminalID,
        string MerchantID,
        string CashRegisterID,
        string TransactionDate,
        string TransactionTime,
        string TransactionID,
        string ResponseCode,
        string CreditTransferIdentificator,
        string ErrorMessage)
      {
        // Only this constructor creates the format objects. RequestPayResponse relies on nfi
        // existing after this base call to parse its amount.
        this.nfi = new NumberFormatInfo();
        this.nfi.NumberDecimalSeparator = ".";
        this.nfi.NumberGroupSeparator = "";
        this.dfi = new DateTimeFormatInfo();
        this.dfi.ShortDatePattern = "yyyy-MM-dd";
        this.dfi.ShortTimePattern = "HH:mm:SS";
        this.RequestResponseType = RequestResponseType;
        this.TerminalID = TerminalID;
        this.MerchantID = MerchantID;
        this.CashRegisterID = CashRegisterID;
        try
        {
          // The date and time strings are joined with a space and parsed with dfi as the format
          // provider. Any failure is ignored, including missing elements that leave the text as
          // just " ", and TransactionDateTime stays at DateTime.MinValue.
          this.TransactionDateTime = DateTime.Parse(TransactionDate + " " + TransactionTime, this.dfi);
        }
        catch
        {
        }
        this.TransactionID = TransactionID;
        this.ResponseCode = ResponseCode;
        this.CreditTransferIdentificator = CreditTransferIdentificator;
        this.ErrorMessage = ErrorMessage;
      }

      public Base(string ErrorMessage) => this.ErrorMessage = ErrorMessage;

      public Base(string ErrorMessage, HttpStatusCode httpCode)
      {
        this.ErrorMessage = ErrorMessage;
        this.httpStatusCode = httpCode;
      }

      public string RequestResponseType { get; set; }

      public string TerminalID { get; set; }

      public string MerchantID { get; set; }

      public string CashRegisterID { get; set; }

      public DateTime TransactionDateTime { get; set; }

      public string TransactionID { get; set; }

      public string ResponseCode { get; set; }

      /// <summary>
      /// Maps the four known codes "00" to "03" to fixed texts; any other code, including null,
      /// gives an empty string.
      /// </summary>
      public string ResponseDescription
      {
        get
        {
          switch (this.ResponseCode)
          {
            case "00":
              return "ODOBRENO";
            case "01":
              return "ODBIJENO";
            case "02":
              return "ODBIJENO(nepoznato prodajno mesto)";
            case "03":
              return "ODBIJENO(originalna transakcija nije pronadjena)";
            default:
              return "";
          }
        }
      }

      public string ErrorMessage { get; set; }

      /// <summary>
      /// True only for HTTP 200 together with response code "00". A 200 reply with code "01" and a
      /// transport failure both give false.
      /// </summary>
      public bool IsOK
      {
        get
        {
          return this.httpStatusCode == HttpStatusCode.OK && this.ResponseCode == "00";
        }
      }

      /// <summary>
      /// Set by the helper methods after construction, except by the (message, code) constructor,
      /// which sets it directly; if never set, it stays 0.
      /// </summary>
      public HttpStatusCode httpStatusCode { get; set; }

      protected NumberFormatInfo nfi { get; set; }

      protected DateTimeFormatInfo dfi { get; set; }


      public string CreditTransferIdentificator { get; set; }
    }

    /// <summary>
    /// Authorization reply; adds the parsed amount to the common fields.
    /// </summary>
    public class RequestPayResponse : InstantPaymentHelper.Base
    {
      public RequestPayResponse(
        string RequestResponseType,
        string TerminalID,
        string MerchantID,
        string CashRegisterID,
        string TransactionDate,
        string TransactionTime,
        string TransactionID,
        string TransactionAmount,
        string ResponseCode,
        string CreditTransferIdentificator,
        string ErrorMessage)
        : base(RequestResponseType, TerminalID, MerchantID, CashRegisterID, TransactionDate, TransactionTime, TransactionID, ResponseCode, CreditTransferIdentificator, ErrorMessage)
      {
        try
        {
          // Parsed with the "." decimal format, so "1234.50" becomes 1234.50m. A missing or
          // malformed amount is ignored and leaves 0.
          this.TransactionAmount = Decimal.Parse(TransactionAmount, this.nfi);
        }
        catch
        {
        }
      }

      public RequestPayResponse(string ErrorMessage)
        : base(ErrorMessage)
      {
      }

      public RequestPayResponse(string ErrorMessage, HttpStatusCode httpCode)
        : base(ErrorMessage, httpCode)
      {
      }

      public Decimal TransactionAmount { get; set; }
    }

    /// <summary>
    /// Reversal reply; it carries only the common fields, with no amount.
    /// </summary>
    public class PaymentReturnResponse : InstantPaymentHelper.Base
    {
      public PaymentReturnResponse(
        string RequestResponseType,
        string TerminalID,
        string MerchantID,
        string CashRegisterID,
        string TransactionDate,
        string TransactionTime,
        string TransactionID,
        string ResponseCode,
        string CreditTransferIdentificator,
        string ErrorMessage)
        : base(RequestResponseType, TerminalID, MerchantID, CashRegisterID, TransactionDate, TransactionTime, TransactionID, ResponseCode, CreditTransferIdentificator, ErrorMessage)
      {
      }

      public PaymentReturnResponse(string ErrorMessage)
        : base(ErrorMessage)
      {
      }

      public PaymentReturnResponse(string ErrorMessage, HttpStatusCode httpCode)
        : base(ErrorMessage, httpCode)
      {
      }
    }

    /// <summary>
    /// Status-check reply; it carries only the common fields, with no amount.
    /// </summary>
    public class CheckCreditTransferStatusResponse : InstantPaymentHelper.Base
    {
      public CheckCreditTransferStatusResponse(
        string RequestResponseType,
        string TerminalID,
        string MerchantID,
        string CashRegisterID,
        string TransactionDate,
        string TransactionTime,
        string TransactionID,
        string ResponseCode,
        string CreditTransferIdentificator,
        string ErrorMessage)
        : base(RequestResponseType, TerminalID, MerchantID, CashRegisterID, TransactionDate, TransactionTime, TransactionID, ResponseCode, CreditTransferIdentificator, ErrorMessage)
      {
      }

      public CheckCreditTransferStatusResponse(string ErrorMessage)
        : base(ErrorMessage)
      {
      }

      public CheckCreditTransferStatusResponse(string ErrorMessage, HttpStatusCode httpCode)
        : base(ErrorMessage, httpCode)
      {
      }
    }

    /// <summary>
    /// Payload queued for retry: RequestToPay serializes it to JSON, and DeserializePayload reads
    /// it back for operation type 8. The queuing code does not fill ReturnType.
    /// </summary>
    public class PaymentReturnRequest
    {
      public string ReturnType { get; set; }

      public string TerminalID { get; set; }

      public string MerchantID { get; set; }

      public string CashRegisterID { get; set; }

      public DateTime TransactionDateTime { get; set; }

      public string TransactionID { get; set; }
    }
  }
}
