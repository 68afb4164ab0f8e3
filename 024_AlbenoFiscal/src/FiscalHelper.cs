using Albeno.Fiscal.Common.FiscalServiceCG;
using RandomDataGenerator.FieldOptions;
using RandomDataGenerator.Randomizers;
using System;

namespace Albeno.Fiscal
{
    /// <summary>
    /// Builders for the service's registration requests. Each builder returns null instead of
    /// throwing.
    /// </summary>
    public static class FiscalHelper
    {

        #region Generate requests

        /// <summary>
        /// Produces a random string in UUID layout from a regex. The version digit is 1 to 5 and
        /// the variant digit is 8, 9, a or b. Hex letters may mix upper and lower case. A new
        /// randomizer is created on every call.
        /// </summary>
        public static string GetUUID()
        {
            var randomTextRegex = new FieldOptionsTextRegex();
            randomTextRegex.Pattern = @"[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[1-5][0-9a-fA-F]{3}-[89abAB][0-9a-fA-F]{3}-[0-9a-fA-F]{12}";
            var randomizerString = RandomizerFactory.GetRandomizer(randomTextRegex);

            return randomizerString.Generate();
        }

        /// <summary>
        /// Napravi objekat neophodan za registraciju PFU
        /// </summary>
        /// <param name="IssuerTIN">PIB izdavaoca fiskalnog računa</param>
        /// <param name="BusinUnitCode">Kod poslovne jedinice koja koristi PFU</param>
        /// <param name="TCRIntID">Interni ID PFU</param>
        /// <param name="SoftCode">Sifra aplikativnog softvera</param>
        /// <param name="MaintainerCode">Šifra pružaoca usluge održavanja PFU</param>
        /// <param name="SendDateTime">Datum i vreme slanja poruke</param>
        /// <param name="TypeOfDevice">Tip uređaja. Enumeraciron TCRSType. REGULAR je default</param>
        /// <param name="ValidFrom">Datum početka validacije uređaja. Opcioni podatak, ako nije prosleđen podrazumeva se današnji datum</param>
        /// <param name="ValidTo">Datum deaktivacije uređaja. Opcioni podatak</param>
        public static RegisterTCRRequest GetRegisterTCRRequest(
            string IssuerTIN,
            string BusinUnitCode,
            string TCRIntID,
            string SoftCode,
            string MaintainerCode,
            DateTime SendDateTime,
            DateTime? ValidFrom = null,
            DateTime? ValidTo = null,
            TCRSType TypeOfDevice = TCRSType.REGULAR
            )
        {
            // Any exception is swallowed and null is returned, so callers must check the result
            // for null.
            try
            {
                // The time of day is dropped, so only the date of ValidFrom is kept.
                if (ValidFrom != null)
                    ValidFrom = ValidFrom.Value.Date;
                // Rebuilding drops fractional seconds and marks the value Local. It then
                // serializes as whole seconds with the local UTC offset.
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);
                // When ValidFrom is not passed, ValidFromSpecified is false and the serializer
                // omits it, so the date set as a fallback is not sent. Type is always sent.
                var RTCRR = new RegisterTCRRequest
                {
                    Header = new RegisterTCRRequestHeaderType
                    {
                        UUID = GetUUID(),
                        SendDateTime = SendDateTime
                    },
                    TCR = new TCRType
                    {
                        IssuerTIN = IssuerTIN,
                        BusinUnitCode = BusinUnitCode,
                        TCRIntID = TCRIntID,
                        SoftCode = SoftCode,
                        MaintainerCode = MaintainerCode,
                        ValidFrom = ValidFrom ?? DateTime.Now.Date,
                        Type = TypeOfDevice,
                        TypeSpecified = true,
                        ValidFromSpecified = ValidFrom.HasValue
                    }
                };
                return RTCRR;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Napravi objekat neophodan za registraciju depozita
        /// </summary>
        /// <param name="IssuerTIN">Poreski identifikacioni broj izdavaoca fiskalnog računa.</param>
        /// <param name="SendDateTime">Datum i vrijeme slanja poruke.</param>
        /// <param name="CashAmount">Iznos virmana.</param>
        /// <param name="ChangeDateTime">Datum i vrijeme virmana.</param>
        /// <param name="TCRCode">Kod PFU sa kojim se vrši operacija.</param>
        /// <param name="Operation">Operacija koja se vrši.</param>
        /// <param name="SubseqDelivType">Definiše da li se vrši registracija u normalnom ili offline radu. Opcioni argument</param>
        public static RegisterCashDepositRequest GetCashDepositRequest(string IssuerTIN, DateTime SendDateTime, decimal CashAmount, DateTime ChangeDateTime, string TCRCode, CashDepositOperationSType Operation, SubseqDelivTypeSType? SubseqDelivType)
        {
            // Two decimals, half to even: 100.005m becomes 100.00 and 7m becomes 7.00.
            CashAmount = CashAmount.ForceRound(2);

            try
            {
                // Both timestamps get the same whole-second, Local rebuild as the TCR request.
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);
                ChangeDateTime = new DateTime(ChangeDateTime.Year, ChangeDateTime.Month, ChangeDateTime.Day, ChangeDateTime.Hour, ChangeDateTime.Minute, ChangeDateTime.Second, DateTimeKind.Local);
                // With no SubseqDelivType, the Item4 placeholder is set but marked unspecified, so
                // the header carries no such attribute.
                return new RegisterCashDepositRequest
                {
                    Header = new RegisterCashDepositRequestHeaderType
                    {
                        UUID = GetUUID(),
                        SendDateTime = SendDateTime,
                        SubseqDelivType = SubseqDelivType ?? SubseqDelivTypeSType.Item4,
                        SubseqDelivTypeSpecified = SubseqDelivType.HasValue
                    },
                    CashDeposit = new CashDepositType
                    {
                        CashAmt = CashAmount,
                        ChangeDateTime = ChangeDateTime,
                        IssuerTIN = IssuerTIN,
                        TCRCode = TCRCode,
                        Operation = Operation
                    }
                };
            }
            catch
            {
                // Any failure while building yields null.
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Napravi objekat neophodan za registraciju računa. Parametri koji imaju enumeraciju ili početnu vrijednost FALSE:
        /// TaxFreeAmount : TaxFreeAmount=0, ako se ne proslijedi iznos
        /// TotalPriceWithoutVAT : Ukupan promet za sve stavke osim VAT.
        /// MarkupAmount : MarkupAmount=0, ako se ne proslijedi iznos
        /// GoodsExportAmt : GoodsExportAmount=0, ako se ne proslijedi iznos
        /// TotVATAmt : Ukupan iznos VAT.
        /// IsIssuerInVAT : true - PDV obveznik / false - nije PDV obveznik (IsIssuerInVAT = false nije dozvoljeno u interakciji sa poreskim upravama susjedne države)
        /// IsReverseCharge : true - ako je primijenjen mehanizam prenosa poreske obaveze, false - ako mehanizam nije primijenjen (u interakciji sa poreskim upravama susjedne države u ovom polju komponenta za fiskalizaciju prosleđuje odgovarajuću informaciju sa računa koju dobija od PFU)
        /// TotPriceToPay : Preostali nenaplaćeni iznos
        /// </summary>
        /// <param name="SendDateTime">Datum i vreme slanja poruke.</param>
        /// <param name="TypeOfInvoice">Tip računa</param>
        /// <param name="IssueDateTime">Datum i vreme izdavanja računa</param>
        /// <param name="InvoiceOrderNumber">Redni broj računa na nivou PFU u okviru poreske godine</param>
        /// <param name="TCRCode">Kod PFU iz koga je izdat račun</param>
        /// <param name="IsIssuerInVAT">true - PDV obveznik / false - nije PDV obveznik (IsIssuerInVAT = false nije dozvoljeno u interakciji sa
        /// poreskim upravama susjedne države)</param>
        /// <param name="TaxFreeAmount">Iznos oslobođenja od plaćanja PDV.</param>
        /// <param name="MarkupAmount">Iznos uvećanja na sve transakcije računa.</param>
        /// <param name="TotalPriceWithoutVAT">Ukupan promet za sve stavke osim VAT.</param>
        /// <param name="GoodsExportAmount">Ukupan iznos izvoza na režimu carinskog skladištenja.</param>
        /// <param name="TotalVATAmount">Ukupan iznos PDV.</param>
        /// <param name="TotalPrice">Ukupan promet.</param>
        /// <param name="OperatorCode">Šifra operatera koji je vršio prodaju.</param>
        /// <param name="BusinessUnitCode">Kod poslovne jedinice koja je registrovala račun.</param>
        /// <param name="SoftwareCode">Šifra aplikativnog softvera koji koriste PFU u okviru poslovne jedinice.</param>
        /// <param name="IsReverseCharge">Ako je primjenjen mehanizam prenosa poreske obaveze.</param>
        /// <param name="PayDeadline">Rok plaćanja.</param>
        /// <param name="PayMethods">Dostupni načini plaćanja na računu.</param>
        /// <param name="Seller">Podaci o prodavcu.</param>
        /// <param name="Buyer">Podaci o kupcu.</param>
        /// <param name="Items">Stavke računa (šifra robe ili usluge, naziv, opis, cijena po jedinici mjere, promet bez poreza, poreska osnovica, stopa poreza, iznos poreza i promet).</param>
        /// <param name="SameTaxes">Porezi na nivou računa.</param>
        /// <param name="Fees">Naknade koje se primjenjuju na račun (turistička naknada itd.).</param>
        /// <param name="ParagonBlockNum">Broj paragon bloka dobijen od fiskalne kase koja je izdala paragon</param>
        /// <param name="CorrectiveInv">Reference na korektivni račun (koji koriguje prethodno izdati račun)</param>
        /// <param name="IICRefs">Reference na račune sa kojima je dati račun povezan i koji nijesu u vidu korektivnog računa.</param>
        /// <param name="SupplyDateOrPeriod">Datum i vreme dobavljanja robe ili izvršenja usluge, kao i istorijske informacije o referentnim datumima za specifične račune.</param>
        /// <param name="Currency">Podaci o valuti u kojoj je izdat račun.</param>
        /// <param name="BadDebtInv">Račun za nenaplaćena potraživanja</param>
        /// <param name="SubseqDelivType">Definiše da li se vrši registracija u normalnom ili online radu.</param>
        /// <param name="TypeOfSelfIssue">Tip samoobračunavanja fakture. Ako ovo nije samoizdata faktura šalje se null.</param>
        /// <param name="IsSimplifiedInvoice">Da li je račun pojednostavljen.</param>
        /// <param name="TaxPeriod">Datum za koji se račun vezuje tj datum priznavanja PDV. Obavezan podatak za račune kod kojih je isključena PDV obaveza (TSíType.ZERO) u slučajevima kada postoji pravo na odbitak.</param>
        /// <param name="Approvals">Detalji o odobrenjima ili ustupcima nad brutto prometom.</param>
        /// <param name="InvoiceType">Odabir opcije računa.</param>
        /// <param name="TotalPriceToPay">Preostali nenaplaćeni iznos.</param>
        /// <param name="BankAccNum">Broj računa.</param>
        /// <param name="Note">Napomena.</param>
        public static RegisterInvoiceRequest GetInvoiceRequest(
            DateTime SendDateTime,
            InvoiceSType TypeOfInvoice,
            DateTime IssueDateTime,
            int InvoiceOrderNumber,
            string TCRCode,
            bool IsIssuerInVAT,
            decimal? TaxFreeAmount,
            decimal? MarkupAmount,
            decimal TotalPriceWithoutVAT,
            decimal? GoodsExportAmount,
            decimal? TotalVATAmount,
            decimal TotalPrice,
            string OperatorCode,
            string BusinessUnitCode,
            string SoftwareCode,
            bool IsReverseCharge,
            DateTime? PayDeadline,
            PayMethodType[] PayMethods,
            SellerType Seller,
            BuyerType Buyer,
            InvoiceItemType[] Items,
            SameTaxType[] SameTaxes,
            FeeType[] Fees = null,
            string ParagonBlockNum = null,
            CorrectiveInvType CorrectiveInv = null,
            IICRefType[] IICRefs = null,
            SupplyDateOrPeriodType SupplyDateOrPeriod = null,
            CurrencyType Currency = null,
            BadDebtInvType BadDebtInv = null,
            SubseqDelivTypeSType? SubseqDelivType = null,
            SelfIssSType? TypeOfSelfIssue = null,
            bool IsSimplifiedInvoice = false,
            DateTime? TaxPeriod = null,
            ApprovalType[] Approvals = null,
            InvoiceTSType InvoiceType = InvoiceTSType.INVOICE,
            decimal? TotalPriceToPay = null,
            string BankAccNum = null,
            string Note = null)
        {
            // Any exception makes the method return null instead of throwing. This includes a null
            // element inside one of the arrays.
            try
            {
                // Rounding writes into the caller's objects. The passed arrays and CorrectiveInv
                // are modified in place and then attached to the request as they are. Null or
                // empty arrays pass through unchanged.
                if (PayMethods != null && PayMethods.Length > 0)
                    foreach (var pm in PayMethods)
                        pm.Amt = pm.Amt.ForceRound(2);
                // Item prices, bases and amounts keep four decimals. Optional fields are rounded
                // only when their Specified flag means they will be serialized.
                if (Items != null && Items.Length > 0)
                    foreach (var item in Items)
                    {
                        item.UPB = item.UPB.ForceRound(4);
                        item.UPA = item.UPA.ForceRound(4);
                        if (item.RSpecified)
                            item.R = item.R.ForceRound(4);
                        item.PB = item.PB.ForceRound(4);
                        if (item.VRSpecified)
                            item.VR = item.VR.ForceRound(4);
                        if (item.VASpecified)
                            item.VA = item.VA.ForceRound(4);
                        item.PA = item.PA.ForceRound(4);
                    }
                // The base price and VAT amount keep four decimals, while the VAT rate keeps two.
                if (SameTaxes != null && SameTaxes.Length > 0)
                    foreach (var st in SameTaxes)
                    {
                        st.PriceBefVAT = st.PriceBefVAT.ForceRound(4);
                        if (st.VATAmtSpecified)
                            st.VATAmt = st.VATAmt.ForceRound(4);
                        if (st.VATRateSpecified)
                            st.VATRate = st.VATRate.ForceRound(2);
                    }
                // Fee amounts, IIC reference amounts and all approval values keep two decimals.
                if (Fees != null && Fees.Length > 0)
                    foreach (var f in Fees)
                        f.Amt = f.Amt.ForceRound(2);
                // The referenced invoice's issue time gets the same whole-second, Local rebuild as
                // the invoice's own timestamps.
                if (CorrectiveInv != null)
                    CorrectiveInv.IssueDateTime = new DateTime(CorrectiveInv.IssueDateTime.Year, CorrectiveInv.IssueDateTime.Month, CorrectiveInv.IssueDateTime.Day, CorrectiveInv.IssueDateTime.Hour, CorrectiveInv.IssueDateTime.Minute, CorrectiveInv.IssueDateTime.Second, DateTimeKind.Local);
                // Each reference gets its issue time rebuilt and its amount rounded to two
                // decimals.
                if (IICRefs != null && IICRefs.Length > 0)
                    foreach (var iic in IICRefs)
                    {
                        iic.IssueDateTime = new DateTime(iic.IssueDateTime.Year, iic.IssueDateTime.Month, iic.IssueDateTime.Day, iic.IssueDateTime.Hour, iic.IssueDateTime.Minute, iic.IssueDateTime.Second, DateTimeKind.Local);
                        iic.Amount = iic.Amount.ForceRound(2);
                    }
                if (Approvals != null && Approvals.Length > 0)
                    foreach (var approvals in Approvals)
                    {
                        if (approvals.DiscountAmtSpecified)
                            approvals.DiscountAmt = approvals.DiscountAmt.ForceRound(2);
                        if (approvals.ExemptFromVATSpecified)
                            approvals.ExemptFromVAT = approvals.ExemptFromVAT.ForceRound(2);
                        if (approvals.ReturnAmtSpecified)
                            approvals.ReturnAmt = approvals.ReturnAmt.ForceRound(2);
                        if (approvals.VATAmtSpecified)
                            approvals.VATAmt = approvals.VATAmt.ForceRound(2);
                        if (approvals.VATRateSpecified)
                            approvals.VATRate = approvals.VATRate.ForceRound(2);
                        approvals.TotalAmt = approvals.TotalAmt.ForceRound(2);
                    }
                // Both are rebuilt before the request is assembled. InvNum takes its year from the
                // rebuilt IssueDateTime, whose date fields are unchanged.
                SendDateTime = new DateTime(SendDateTime.Year, SendDateTime.Month, SendDateTime.Day, SendDateTime.Hour, SendDateTime.Minute, SendDateTime.Second, DateTimeKind.Local);
                IssueDateTime = new DateTime(IssueDateTime.Year, IssueDateTime.Month, IssueDateTime.Day, IssueDateTime.Hour, IssueDateTime.Minute, IssueDateTime.Second, DateTimeKind.Local);
                // Optional values use a placeholder (0.00m, DateTime.MinValue or Item4) with a
                // false Specified flag, so the serializer leaves them out. InvNum joins the
                // business unit, order number, issue year and TCR code with slashes. For example,
                // "bu1", 15 and "tcr1" give "bu1/15/yyyy/tcr1", where yyyy is the issue year.
                return new RegisterInvoiceRequest
                {
                    Header = new RegisterInvoiceRequestHeaderType
                    {
                        UUID = GetUUID(),
                        SendDateTime = SendDateTime,
                        SubseqDelivType = SubseqDelivType ?? SubseqDelivTypeSType.Item4,
                        SubseqDelivTypeSpecified = SubseqDelivType.HasValue
                    },
                    Invoice = new Albeno.Fiscal.Common.FiscalServiceCG.InvoiceType
                    {
                        TypeOfInv = TypeOfInvoice,
                        TypeOfSelfIss = TypeOfSelfIssue ?? SelfIssSType.Item4,
                        TypeOfSelfIssSpecified = TypeOfSelfIssue != null,
                        IssueDateTime = IssueDateTime,
                        InvNum = BusinessUnitCode + "/" + InvoiceOrderNumber + "/" + IssueDateTime.ToString("yyyy") + "/" + TCRCode,
                        InvOrdNum = InvoiceOrderNumber,
                        TCRCode = TCRCode,
                        IsIssuerInVAT = IsIssuerInVAT,
                        TaxFreeAmt = (TaxFreeAmount != null ? ((decimal)TaxFreeAmount).ForceRound(2) : 0.00m),
                        TaxFreeAmtSpecified = TaxFreeAmount != null,
                        MarkUpAmt = (MarkupAmount != null ? ((decimal)MarkupAmount).ForceRound(2) : 0.00m),
                        MarkUpAmtSpecified = MarkupAmount != null,
                        GoodsExAmt = (GoodsExportAmount != null ? ((decimal)GoodsExportAmount).ForceRound(2) : 0.00m),
                        GoodsExAmtSpecified = GoodsExportAmount != null,
                        TotPriceWoVAT = TotalPriceWithoutVAT.ForceRound(2),
                        TotVATAmt = (TotalVATAmount != null ? ((decimal)TotalVATAmount).ForceRound(2) : 0.00m),
                        TotVATAmtSpecified = TotalVATAmount != null,
                        TotPrice = TotalPrice.ForceRound(2),
                        OperatorCode = OperatorCode,
                        BusinUnitCode = BusinessUnitCode,
                        SoftCode = SoftwareCode,
                        IIC = "",
                        IICSignature = "",
                        IsReverseCharge = IsReverseCharge,
                        IsReverseChargeSpecified = true,
                        PayDeadline = PayDeadline.HasValue ? PayDeadline.Value : DateTime.MinValue,
                        PayDeadlineSpecified = PayDeadline.HasValue,
                        ParagonBlockNum = ParagonBlockNum,
                        CorrectiveInv = CorrectiveInv,
                        IICRefs = IICRefs,
                        SupplyDateOrPeriod = SupplyDateOrPeriod,
                        PayMethods = PayMethods,
                        Currency = Currency,
                        Seller = Seller,
                        Buyer = Buyer,
                        Items = Items,
                        SameTaxes = SameTaxes,
                        Fees = Fees,
                        BadDebtInv = BadDebtInv,
                        TaxPeriod = TaxPeriod.HasValue ? GetTaxPeriod(TaxPeriod.Value) : null,
                        Approvals = Approvals,
                        InvType = InvoiceType,
                        TotPriceToPay = TotalPriceToPay != null ? ((decimal)TotalPriceToPay).ForceRound(2) : 0.00m,
                        TotPriceToPaySpecified = TotalPriceToPay != null,
                        BankAccNum = BankAccNum,
                        Note = Note
                    }
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Formats as a two-digit month, a slash and a four-digit year, so any March date gives
        /// "03/" followed by its year.
        /// </summary>
        private static string GetTaxPeriod(DateTime value)
        {
            return value.ToString("MM") + "/" + value.ToString("yyyy");
        }

    }
}
