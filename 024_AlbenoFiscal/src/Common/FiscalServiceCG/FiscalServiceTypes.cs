// The e-fiscalization schema types that FiscalPortService.cs names and does not hold: the requests,
// the invoice and its parts, and the simple types, with the members that 020, 024 and 027 use.
namespace Albeno.Fiscal.Common.FiscalServiceCG {
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(AnonymousType=true, Namespace="https://efi.tax.gov.me/fs/schema")]
    public class RegisterTCRRequest {
        public RegisterTCRRequestHeaderType Header { get; set; }
        public TCRType TCR { get; set; }
        [XmlElement(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class RegisterTCRRequestHeaderType {
        [XmlAttribute] public string UUID { get; set; }
        [XmlAttribute] public DateTime SendDateTime { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class TCRType {
        [XmlAttribute] public string IssuerTIN { get; set; }
        [XmlAttribute] public string BusinUnitCode { get; set; }
        [XmlAttribute] public string TCRIntID { get; set; }
        [XmlAttribute] public string SoftCode { get; set; }
        [XmlAttribute] public string MaintainerCode { get; set; }
        [XmlAttribute(DataType="date")] public DateTime ValidFrom { get; set; }
        [XmlIgnore] public bool ValidFromSpecified { get; set; }
        [XmlAttribute] public TCRSType Type { get; set; }
        [XmlIgnore] public bool TypeSpecified { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType=true, Namespace="https://efi.tax.gov.me/fs/schema")]
    public class RegisterCashDepositRequest {
        public RegisterCashDepositRequestHeaderType Header { get; set; }
        public CashDepositType CashDeposit { get; set; }
        [XmlElement(Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType Signature { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class InvoiceType {
        [XmlAttribute] public InvoiceSType TypeOfInv { get; set; }
        [XmlAttribute] public SelfIssSType TypeOfSelfIss { get; set; }
        [XmlIgnore] public bool TypeOfSelfIssSpecified { get; set; }
        [XmlAttribute] public DateTime IssueDateTime { get; set; }
        [XmlAttribute] public string InvNum { get; set; }
        [XmlAttribute] public int InvOrdNum { get; set; }
        [XmlAttribute] public string TCRCode { get; set; }
        [XmlAttribute] public bool IsIssuerInVAT { get; set; }
        [XmlAttribute] public decimal TaxFreeAmt { get; set; }
        [XmlIgnore] public bool TaxFreeAmtSpecified { get; set; }
        [XmlAttribute] public decimal MarkUpAmt { get; set; }
        [XmlIgnore] public bool MarkUpAmtSpecified { get; set; }
        [XmlAttribute] public decimal GoodsExAmt { get; set; }
        [XmlIgnore] public bool GoodsExAmtSpecified { get; set; }
        [XmlAttribute] public decimal TotPriceWoVAT { get; set; }
        [XmlAttribute] public decimal TotVATAmt { get; set; }
        [XmlIgnore] public bool TotVATAmtSpecified { get; set; }
        [XmlAttribute] public decimal TotPrice { get; set; }
        [XmlAttribute] public string OperatorCode { get; set; }
        [XmlAttribute] public string BusinUnitCode { get; set; }
        [XmlAttribute] public string SoftCode { get; set; }
        [XmlAttribute] public string IIC { get; set; }
        [XmlAttribute] public string IICSignature { get; set; }
        [XmlAttribute] public bool IsReverseCharge { get; set; }
        [XmlIgnore] public bool IsReverseChargeSpecified { get; set; }
        [XmlAttribute(DataType="date")] public DateTime PayDeadline { get; set; }
        [XmlIgnore] public bool PayDeadlineSpecified { get; set; }
        [XmlAttribute] public string ParagonBlockNum { get; set; }
        [XmlAttribute] public string TaxPeriod { get; set; }
        [XmlAttribute] public string BankAccNum { get; set; }
        [XmlAttribute] public string Note { get; set; }
        [XmlAttribute] public InvoiceTSType InvType { get; set; }
        [XmlAttribute] public decimal TotPriceToPay { get; set; }
        [XmlIgnore] public bool TotPriceToPaySpecified { get; set; }
        public CorrectiveInvType CorrectiveInv { get; set; }
        [XmlArrayItem("IICRef", IsNullable=false)] public IICRefType[] IICRefs { get; set; }
        public SupplyDateOrPeriodType SupplyDateOrPeriod { get; set; }
        [XmlArrayItem("PayMethod", IsNullable=false)] public PayMethodType[] PayMethods { get; set; }
        public CurrencyType Currency { get; set; }
        public SellerType Seller { get; set; }
        public BuyerType Buyer { get; set; }
        [XmlArrayItem("I", IsNullable=false)] public InvoiceItemType[] Items { get; set; }
        [XmlArrayItem("SameTax", IsNullable=false)] public SameTaxType[] SameTaxes { get; set; }
        [XmlArrayItem("Fee", IsNullable=false)] public FeeType[] Fees { get; set; }
        public BadDebtInvType BadDebtInv { get; set; }
        [XmlArrayItem("Approval", IsNullable=false)] public ApprovalType[] Approvals { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class InvoiceItemType {
        [XmlAttribute] public string N { get; set; }
        [XmlAttribute] public string C { get; set; }
        [XmlAttribute] public string U { get; set; }
        [XmlAttribute] public double Q { get; set; }
        [XmlAttribute] public decimal UPB { get; set; }
        [XmlAttribute] public decimal UPA { get; set; }
        [XmlAttribute] public decimal R { get; set; }
        [XmlIgnore] public bool RSpecified { get; set; }
        [XmlAttribute] public bool RR { get; set; }
        [XmlIgnore] public bool RRSpecified { get; set; }
        [XmlAttribute] public decimal PB { get; set; }
        [XmlAttribute] public decimal VR { get; set; }
        [XmlIgnore] public bool VRSpecified { get; set; }
        [XmlAttribute] public decimal VA { get; set; }
        [XmlIgnore] public bool VASpecified { get; set; }
        [XmlAttribute] public bool IN { get; set; }
        [XmlIgnore] public bool INSpecified { get; set; }
        [XmlAttribute] public decimal PA { get; set; }
        [XmlAttribute] public ExemptFromVATSType EX { get; set; }
        [XmlIgnore] public bool EXSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class PayMethodType {
        [XmlArrayItem("Voucher", IsNullable=false)] public VoucherType[] Vouchers { get; set; }
        [XmlAttribute] public PaymentMethodTypeSType Type { get; set; }
        [XmlAttribute] public decimal Amt { get; set; }
        [XmlAttribute] public string CompCard { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class VoucherType {
        [XmlAttribute] public string Num { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class SameTaxType {
        [XmlAttribute] public int NumOfItems { get; set; }
        [XmlAttribute] public decimal PriceBefVAT { get; set; }
        [XmlAttribute] public decimal VATRate { get; set; }
        [XmlIgnore] public bool VATRateSpecified { get; set; }
        [XmlAttribute] public ExemptFromVATSType ExemptFromVAT { get; set; }
        [XmlIgnore] public bool ExemptFromVATSpecified { get; set; }
        [XmlAttribute] public decimal VATAmt { get; set; }
        [XmlIgnore] public bool VATAmtSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class SellerType {
        [XmlAttribute] public IDTypeSType IDType { get; set; }
        [XmlAttribute] public string IDNum { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class BuyerType {
        [XmlAttribute] public IDTypeSType IDType { get; set; }
        [XmlAttribute] public string IDNum { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Address { get; set; }
        [XmlAttribute] public string Town { get; set; }
        [XmlAttribute] public CountryCodeSType Country { get; set; }
        [XmlIgnore] public bool CountrySpecified { get; set; }
        [XmlAttribute] public string TIC { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class CorrectiveInvType {
        [XmlAttribute] public string IICRef { get; set; }
        [XmlAttribute] public DateTime IssueDateTime { get; set; }
        [XmlAttribute] public CorrectiveInvTypeSType Type { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class IICRefType {
        [XmlAttribute] public DateTime IssueDateTime { get; set; }
        [XmlAttribute] public decimal Amount { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class FeeType {
        [XmlAttribute] public decimal Amt { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")]
    public class ApprovalType {
        [XmlAttribute] public decimal TotalAmt { get; set; }
        [XmlAttribute] public decimal DiscountAmt { get; set; }
        [XmlIgnore] public bool DiscountAmtSpecified { get; set; }
        [XmlAttribute] public decimal ExemptFromVAT { get; set; }
        [XmlIgnore] public bool ExemptFromVATSpecified { get; set; }
        [XmlAttribute] public decimal ReturnAmt { get; set; }
        [XmlIgnore] public bool ReturnAmtSpecified { get; set; }
        [XmlAttribute] public decimal VATAmt { get; set; }
        [XmlIgnore] public bool VATAmtSpecified { get; set; }
        [XmlAttribute] public decimal VATRate { get; set; }
        [XmlIgnore] public bool VATRateSpecified { get; set; }
    }

    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public class SupplyDateOrPeriodType { }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public class CurrencyType { }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public class BadDebtInvType { }

    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class SignatureType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class SignedInfoType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class SignatureValueType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class ObjectType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class CanonicalizationMethodType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class ReferenceType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class DigestMethodType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class TransformType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#")] public class SignatureMethodType { }
    [Serializable] [XmlType(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)] public enum ItemsChoiceType2 { }

    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum TCRSType { REGULAR }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum CashDepositOperationSType { DEP, WIT }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum SubseqDelivTypeSType { NORM, BUFF, Item4 }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum InvoiceSType { Item0, Item1 }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum SelfIssSType { Item4 }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum InvoiceTSType { INVOICE }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum IDTypeSType { Item01, Item13 }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum CountryCodeSType { RS }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum CorrectiveInvTypeSType { Item0, DEF_QTY_AMT }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum ExemptFromVATSType { VAT_CL25 }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum PaymentMethodTypeSType { BANKNOTE, CARD, ACCOUNT, OTHER }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum CurrencyCodeSType { }
    [Serializable] [XmlType(Namespace="https://efi.tax.gov.me/fs/schema")] public enum FeeTypeSType { }
}
