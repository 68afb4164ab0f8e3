/*
 * Holds four receipt values: buyer id, buyer cost center id, reference document time and reference
 * document number. Each sits behind a helper that can prompt, validate or simply hold nothing.
 * Constructors plug in specific helpers and fill gaps with the None helpers. The getters return
 * whatever the helpers hold, and a prompting helper such as ReceiptFiscalParameterManual sets its
 * value only inside ValidateMethod, so ValidateComponents has to run first. These properties hide
 * base members of the same name, so through a ReceiptFiscalParameterHelperBase reference the base
 * fields are read instead.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.Configuration;
using Albeno.Pos.Entities;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;
using Albeno.Pos.Handlers.QueryElements;
using Albeno.Commons.Binary;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalParameter : ReceiptFiscalParameterHelperBase
    {
        #region Fields
        /// <summary>
        /// Kupac, id kupca, Od 1 do 20 karaktera
        /// </summary>
        private IReceiptFiscalStringHelper buyerIdHelper;

        /// <summary>
        /// Mesto troška, id mesta troška, From 1 do 20 characters 
        /// </summary>
        private IReceiptFiscalStringHelper buyerCostCenterIdHelper;

        /// <summary>
        /// Datum dokumenta, dokumenta koji se povezuje
        /// </summary>
        private IReceiptFiscalDateTimeHelper referentDocumentDtHelper;

        /// <summary>
        /// Broj dokumenta, dokumenta koji se povezuje
        /// </summary>
        private IReceiptFiscalStringHelper referentDocumentNumberHelper;

        /// <summary>
        /// Only the partner constructor sets this. It stays false otherwise, and also after an
        /// exception in that constructor.
        /// </summary>
        private bool reduceTax;
        #endregion

        #region Constructors
        internal ReceiptFiscalParameter(IReceiptFiscalStringHelper buyerIdHelper,
            IReceiptFiscalStringHelper buyerCostCenterIdHelper,
            IReceiptFiscalDateTimeHelper referentDocumentDtHelper,
            IReceiptFiscalStringHelper referentDocumentNumberHelper)
            : base()
        {
            this.buyerIdHelper = buyerIdHelper;
            this.buyerCostCenterIdHelper = buyerCostCenterIdHelper;
            this.referentDocumentDtHelper = referentDocumentDtHelper;
            this.referentDocumentNumberHelper = referentDocumentNumberHelper;
        }

        /// <summary>
        /// Used when only a buyer id matters. The other three slots get None helpers, which
        /// validate without error and return null.
        /// </summary>
        internal ReceiptFiscalParameter(IReceiptFiscalStringHelper buyerIdHelper)
            : base()
        {
            this.buyerIdHelper = buyerIdHelper;
            this.buyerCostCenterIdHelper = new ReceiptFiscalStringHelperNone();
            this.referentDocumentDtHelper = new ReceiptFiscalDateTimeHelperNone();
            this.referentDocumentNumberHelper = new ReceiptFiscalStringHelperNone();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so all four slots already hold None helpers
        /// and only non-empty partner values replace them.
        /// </summary>
        internal ReceiptFiscalParameter(PartnersProxy partnerProxy, IReceiptFiscalParameterReduceTax parameterReduceTax)
            : this()
        {
            try
            {
                if (partnerProxy != null)
                {
                    if (!string.IsNullOrEmpty(partnerProxy.BuyerId))
                    {
                        this.buyerIdHelper = new ReceiptFiscalParameterClean(partnerProxy.BuyerId);
                    }
                    if (!string.IsNullOrEmpty(partnerProxy.BuyerCostCenterId))
                    {
                        this.buyerCostCenterIdHelper = new ReceiptFiscalParameterClean(partnerProxy.BuyerCostCenterId);
                    }
                    // Read only when partnerProxy is non-null. A null parameterReduceTax throws a
                    // NullReferenceException here, which lands in the catch.
                    this.reduceTax = parameterReduceTax.ReduceTax;
                }
            }
            catch
            {
                // Any exception resets the buyer and cost center slots to None helpers and
                // reduceTax to false. The reference date and number slots keep the None helpers
                // from this().
                this.buyerIdHelper = new ReceiptFiscalStringHelperNone();
                this.buyerCostCenterIdHelper = new ReceiptFiscalStringHelperNone();
                this.reduceTax = false;
            }
        }

        internal ReceiptFiscalParameter()
            : base()
        {
            this.buyerIdHelper = new ReceiptFiscalStringHelperNone();
            this.buyerCostCenterIdHelper = new ReceiptFiscalStringHelperNone();
            this.referentDocumentDtHelper = new ReceiptFiscalDateTimeHelperNone();
            this.referentDocumentNumberHelper = new ReceiptFiscalStringHelperNone();
        }
        #endregion

        #region Internal
        /// <summary>
        /// Validates in a fixed order (buyer id, cost center, reference time, reference number) and
        /// returns the first non-null Errors. Helpers after a failure, and any dialogs they would
        /// show, do not run.
        /// </summary>
        internal Errors ValidateComponents()
        {
            Errors errors = null;
            errors = this.buyerIdHelper.ValidateMethod();
            if (errors != null)
            {
                return errors;
            }
            errors = this.buyerCostCenterIdHelper.ValidateMethod();
            if (errors != null)
            {
                return errors;
            }
            errors = this.referentDocumentDtHelper.ValidateMethod();
            if (errors != null)
            {
                return errors;
            }
            errors = this.referentDocumentNumberHelper.ValidateMethod();
            if (errors != null)
            {
                return errors;
            }
            return null;
        }
        #endregion

        #region Properties Internal
        /// <summary>
        /// Datum dokumenta, dokumenta koji se povezuje
        /// </summary>
        internal DateTime? ReferentDocumentDt
        {
            // Hides the base property of the same name and reads the date helper's Buffer instead
            // of the base field.
            get { return this.referentDocumentDtHelper.Buffer; }
        }

        /// <summary>
        /// Broj dokumenta, dokumenta koji se povezuje
        /// </summary>
        internal string ReferentDocumentNumber
        {
            get { return this.referentDocumentNumberHelper.BufferWrapped(); }
        }

        internal string BuyerIdWrapped
        {
            // Returns the buyer id helper's value, which is null for a None helper or a helper
            // that has not been validated.
            get { return this.buyerIdHelper.BufferWrapped(); }
        }

        internal string BuyerCostCenterIdWrapped
        {
            get { return this.buyerCostCenterIdHelper.BufferWrapped(); }
        }

        internal bool ReduceTax
        {
            get { return reduceTax; }
        }
        #endregion
    }
}
