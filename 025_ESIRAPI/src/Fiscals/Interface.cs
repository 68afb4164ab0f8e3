/*
 * Declares the fiscal contracts used to build and check an invoice request, with no implementation
 * here. IInvoiceRegister exposes its items, payments and built request, and it registers items and
 * payments one at a time or as whole lists before CloseFiscalReceipt. IFiscalTaxHelper looks up a
 * tax by label and date and derives tax-free items, and IFiscalTaxFree reduces tax on an item
 * list. The validation interfaces report their outcome as Errors, and InvoiceRequestValidatorType
 * names the validation cases.
 */
using Albeno.Fiscal.Srb;
using System;
using System.Collections.Generic;
namespace ESIR_API.Fiscals
{
	public interface IFiscalTaxFree
	{
		/// <summary>
		/// The list is passed by ref, so an implementation may replace the caller's list and not
		/// only change its items.
		/// </summary>
		void ReduceTax(ref List<InvoiceFiscalizationRequest.Item> item);
	}

	public interface IFiscalTaxHelper
	{
		Tax GetCurrentTaxByLabel(string label, DateTime valid);

		/// <summary>
		/// Takes a date along with the items, in the same way GetCurrentTaxByLabel takes the moment
		/// at which a label's tax must be valid.
		/// </summary>
		List<InvoiceFiscalizationRequest.Item> GetItemsTaxFree(List<InvoiceFiscalizationRequest.Item> item, DateTime dateTime);
	}

	public interface IInvoiceRegister
	{
		List<InvoiceFiscalizationRequest.Item> Items { get; }

		List<InvoiceFiscalizationRequest.Payment> Payments { get; }

		InvoiceFiscalizationRequest InvoiceFiscalsRequest { get; }

		void ResetInvoice();

		/// <summary>
		/// Two overloads take a single item, one with an explicit quantity and one without, and
		/// gtin is optional with a default of null.
		/// </summary>
		Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal quantity, decimal price, decimal off, string tarrif, IGtinParse gtin = null);

		Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal price, decimal off, string tarrif, IGtinParse gtin = null);

		Errors RegisterPayment(InvoiceFiscalizationRequest.PaymentTypeEnum payment, decimal amount);

		/// <summary>
		/// The response comes back through the ref parameter, while the returned Errors reports the
		/// outcome.
		/// </summary>
		Errors CloseFiscalReceipt(IInvoiceFiscalizationRequestParameters invoiceRequest, ref IInvoiceResponse response, int fkOrgJedinica, short brojKase);

		Errors RegisterReceiptItem(List<InvoiceFiscalizationRequest.Item> _items);

		Errors RegisterPayment(List<InvoiceFiscalizationRequest.Payment> _payments);
	}

	public interface IInvoiceRegisterControlPreFiscal
	{
		Errors ControlPreFiscalTotals(List<InvoiceFiscalizationRequest.Item> items, List<InvoiceFiscalizationRequest.Payment> payments);
	}

	public interface IInvoiceRequestValidate
	{
		Errors Validated();
	}

	internal interface ILogSynchronize
	{
		string Path { get; }

		string FolderLog { get; }

		IDictionary<string, string> Parser(string buffer);
	}

	/// <summary>
	/// Values are implicit and start at 0 in declaration order, so inserting a member shifts every
	/// later value; Default, for example, is 25.
	/// </summary>
	public enum InvoiceRequestValidatorType
	{
		PrometProdajaB2B,
		PrometProdajaAmbasadaB2B,
		PrometProdajaKonacniRacunB2B,
		PrometRefundacijaB2B,
		KopijaProdajaB2B,
		KopijaRefundacijaB2B,
		PredracunProdajaB2B,
		PredracunRefundacijaB2B,
		ObukaProdajaB2B,
		ObukaRefundacijaB2B,
		AvansProdajaB2B,
		AvansRefundacijaB2B,
		PrometProdajaB2C,
		PrometProdajaAmbasadaB2C,
		PrometProdajaKonacniRacunB2C,
		PrometProdajaRefakcijaB2C,
		PrometRefundacijaB2C,
		KopijaProdajaB2C,
		KopijaRefundacijaB2C,
		PredracunProdajaB2C,
		PredracunRefundacijaB2C,
		ObukaProdajaB2C,
		ObukaRefundacijaB2C,
		AvansProdajaB2C,
		AvansRefundacijaB2C,
		Default,
		RegularInvoice,
		OnImportBacks,
		Embassies,
		Srb,
		Review,
		CommonValidationForDomesticCustomerWhichNeedBuyerId,
		ValidationForAllFiscalizationConditions,
		ValidationForVipWhichNeedBuyerId,
		ValidationForVipWhichNeedEmbassyBuyerIdBuyerCostCenterId,
		ValidationForSubsidyWhichNeedEmbassyBuyerIdBuyerCostCenterId,
		ValidationForDiplomaticWhichNeedDiplomaticBuyerIdBuyerCostCenterId,
		ValidationForEmbassyWhichNeedBuyerIdBuyerCostCenterId,
		ValidationForAuslGiftVoucher,
		EmployeeDiscount,
		Symposium,
		DerogatingDiscount,
		DerogatingPromotions,
		StatTourism
	}
}
