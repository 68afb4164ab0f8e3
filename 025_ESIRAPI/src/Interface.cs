/*
 * Declares the contracts and enums shared across the API, with no implementation here.
 * IInvoiceFiscalizationRequestParameters carries the caller's request data, and IInvoiceResponse
 * carries the data returned for a fiscalized invoice. INotificatorHelper pairs a response with a
 * title, text and error flag. The configuration interfaces, the printer settings and the parse
 * helpers for item names and GTIN supply inputs, while the delegates and IOnMessageReceivedInform
 * carry message notifications.
 */
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;
namespace ESIR_API
{
	public interface IFiscalizationOnLineConfiguration
	{
		Dictionary<int, string> PaymentsPos2PU { get; set; }

		string TaxFreeLabel { get; }
	}

	public interface IGetConfiguration
	{
		int SifraPreduzeca { get; set; }

		int JezikId { get; set; }

		int FkOrgJedinica { get; set; }

		string TaxFreeLabel { get; set; }

		string UserDeviceName { get; set; }
	}

	public interface IGtinParse
	{
		string GtinParse();
	}

	public interface IInputManager
	{
		void Log();

		void Move(FileWatcherStatus fileWatcherStatus, string response, string request);
	}

	public interface IInvoiceFiscalizationRequestParameters
	{
		string BuyerCostCenterId { get; }

		string BuyerId { get; }

		/// <summary>
		/// DateAndTimeOfIssue, InvoiceType, TransactionType and ReferentDocumentDt are nullable,
		/// but RequestId is not, so it always holds a Guid, possibly Guid.Empty.
		/// </summary>
		DateTime? DateAndTimeOfIssue { get; }

		string InvoiceNumber { get; }

		InvoiceFiscalizationRequest.InvoiceTypeEnum? InvoiceType { get; }

		DateTime? ReferentDocumentDt { get; }

		string ReferentDocumentNumber { get; }

		InvoiceFiscalizationRequest.TransactionTypeEnum? TransactionType { get; }

		Guid RequestId { get; }

		/// <summary>
		/// These amounts are nullable, so an unset advance amount is null and not zero.
		/// </summary>
		decimal? PayedInAdvanced { get; }

		decimal? VatInAdvanced { get; }

		decimal? ToBpayed { get; }

		bool ReduceTax { get; }

		string ClientReferentInvoiceNumberFooter { get; }

		string Cashier { get; }

		string Language { get; set; }

		IList<string> NonFiscalText { get; }
	}

	public interface IInvoiceResponse
	{
		string Journal { get; }

		string PayLoadJSon { get; }

		Guid RequestId { get; }

		string VerificationUrl { get; }

		bool Signature { get; }

		string InvoiceNumber { get; }

		string VerificationQRCode { get; }

		string ReferenceInvoiceNumber { get; }

		DateTime ReferenceDateTime { get; }

		string InvoiceExtension { get; }

		IList<string> NonFiscalText { get; }
	}

	public interface INotificatorHelper
	{
		string Info { get; }

		string Title { get; }

		bool IsError { get; }

		IInvoiceResponse InvoiceResponse { get; }
	}

	public interface IOnMessageReceivedInform
	{
		event OnMessageReceivedHandler OnMessageReceived;
	}

	public interface IPinValidator
	{
		Errors Validate();

		string Pin { get; }
	}

	public interface IPrinterConfigurator
	{
		int PortNo { get; }

		int BaudRate { get; }

		/// <summary>
		/// This ProtocolType is a PrinterProtocolType, and the QR code output is chosen separately
		/// through QrCodeType, whereas IEsirConfiguration.ProtocolType holds a QrCodeGenerateType.
		/// </summary>
		PrinterProtocolType ProtocolType { get; }

		QrCodeGenerateType QrCodeType { get; }
	}

	public interface ITradeItemNameParse
	{
		string NameDisplay();
	}

	public interface IWatcherConfiguration
	{
		WatcherConfigurationType ConfigurationType { get; }

		bool DeleteFiles { get; }
	}

	public enum LpfrAuthenticationState
	{
		None,
		Initialized,
		PinRequired,
		Validated,
		/// <summary>
		/// AuthenticationSuccess is an alias that shares Validated's value 3, so a switch cannot
		/// list both labels and Enum.ToString may return either name.
		/// </summary>
		AuthenticationSuccess = Validated
	}

	public enum LpfrMessagesState
	{
		Info,
		Warning,
		Error
	}

	public enum MessageReceivedDisplayType
	{
		/// <summary>
		/// Unknown takes the value 0, so a default MessageReceivedDisplayType is Unknown, whereas a
		/// default LpfrMessagesState is Info.
		/// </summary>
		Unknown,
		Info,
		Warning,
		Error
	}

	public delegate void OnMessageReceivedHandler(object sender, MessageReceivedDisplay messageReceivedDisplay);

	public delegate void PinRequiredDelegate(PinRequiredEventArgs args);

	public enum PrinterProtocolType
	{
		None,
		PrintSerialDirect,
		Generic
	}

	/// <summary>
	/// Implicit values 0 to 5 follow declaration order, and IEsirConfiguration.ProtocolType uses
	/// this type.
	/// </summary>
	public enum QrCodeGenerateType
	{
		Base,
		Ncr,
		Epson,
		PrintData,
		NoPrintData,
		NoPrintDataWithQrCode
	}

	public enum WatcherConfigurationType
	{
		File,
		DataBase
	}
}
