using System;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Base for receipt fiscal parameters. None of the fields are assigned in this class, so its
    /// getters return null.
    /// </summary>
    internal abstract class ReceiptFiscalParameterHelperBase
    {
        #region Fields
        /// <summary>
        /// Kupac, id kupca, Od 1 do 20 karaktera
        /// </summary>
        private string buyerId;

        /// <summary>
        /// Mesto troška, id mesta troška, From 1 do 20 characters 
        /// </summary>
        private string buyerCostCenterId;

        /// <summary>
        /// Datum dokumenta, dokumenta koji se povezuje
        /// </summary>
        private DateTime? referentDocumentDt;

        /// <summary>
        /// Broj dokumenta, dokumenta koji se povezuje
        /// </summary>
        private string referentDocumentNumber;

        /// <summary>
        /// Ukupan iznos plaćene pretplate
        /// </summary>
        private decimal? payedInAdvanced;

        /// <summary>
        /// Iznos obaveznog davanja u plaćenoj pretplati
        /// </summary>
        private decimal? vatInAdvanced;

        /// <summary>
        /// No setter or assignment exists in this class, so this property is always null here.
        /// </summary>
        private decimal? toBpayed;
        #endregion

        #region Constructors
        protected ReceiptFiscalParameterHelperBase()
        {
            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Kupac, id kupca, Od 1 do 20 karaktera
        /// </summary>
        internal string BuyerId
        {
            get { return buyerId; }
        }

        /// <summary>
        /// Mesto troška, id mesta troška, From 1 do 20 characters
        /// </summary>
        internal string BuyerCostCenterId
        {
            get { return buyerCostCenterId; }
        }

        /// <summary>
        /// Datum dokumenta, dokumenta koji se povezuje
        /// </summary>
        internal DateTime? ReferentDocumentDt
        {
            get { return referentDocumentDt; }
        }

        /// <summary>
        /// Broj dokumenta, dokumenta koji se povezuje
        /// </summary>
        internal string ReferentDocumentNumber
        {
            get { return referentDocumentNumber; }
        }

        /// <summary>
        /// Ukupan iznos plaćene pretplate
        /// </summary>
        internal decimal? PayedInAdvanced
        {
            get { return payedInAdvanced; }
        }

        /// <summary>
        /// Iznos obaveznog davanja u plaćenoj pretplati
        /// </summary>
        internal decimal? VatInAdvanced
        {
            get { return vatInAdvanced; }
        }

        internal decimal? ToBpayed
        {
            get { return toBpayed; }
        }

        /// <summary>
        /// Always false here. The derived ReceiptFiscalParameter declares its own ReduceTax, which
        /// hides this one, so the value a caller gets depends on the static type of the reference
        /// it uses.
        /// </summary>
        internal bool ReduceTax
        {
            get { return false; }
        }
        #endregion
    }
}
