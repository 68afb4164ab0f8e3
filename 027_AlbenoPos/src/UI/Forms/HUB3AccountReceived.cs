namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// One reply of the bill-payment host (HUB3Protocol): the response code ("000" success), its
    /// description, the fees of a checked account and, for a session authorization, the reference
    /// mark with the order count and amount the host booked.
    /// </summary>
    internal class HUB3AccountReceived
    {
        // Fields
        private string zid;
        private int redniBroj;
        private string responceCode;
        private string description;
        private decimal amountReimbursementCash;
        private decimal amountReimbursementCard;
        private string referentMarker;
        private int komadaNaloga;
        private decimal iznosNaloga;
        private HUB3ResponceTransactionType hub3ResponceTransactionType;
        private ErrorsValidation errorsValidation;

        // Methods
        public HUB3AccountReceived(string _zid, string _responceCode, string _description, decimal _amountReimbursementCash, decimal _amountReimbursementCard, HUB3ResponceTransactionType _hub3ResponceTransactionType)
        {
            this.zid = _zid;
            this.responceCode = _responceCode;
            this.description = _description;
            this.amountReimbursementCash = _amountReimbursementCash;
            this.amountReimbursementCard = _amountReimbursementCard;
            this.referentMarker = string.Empty;
            this.hub3ResponceTransactionType = _hub3ResponceTransactionType;
        }

        public HUB3AccountReceived(string _zid, int _redniBroj, string _responceCode, string _description, decimal _amountReimbursementCash, decimal _amountReimbursementCard, HUB3ResponceTransactionType _hub3ResponceTransactionType)
            : this(_zid, _responceCode, _description, _amountReimbursementCash, _amountReimbursementCard, _hub3ResponceTransactionType)
        {
            this.redniBroj = _redniBroj;
        }

        public HUB3AccountReceived(string _zid, string _responceCode, string _description, decimal _amountReimbursementCash, decimal _amountReimbursementCard, string _referentMarker, int _komadaNaloga, decimal _iznosNaloga, HUB3ResponceTransactionType _hub3ResponceTransactionType)
            : this(_zid, _responceCode, _description, _amountReimbursementCash, _amountReimbursementCard, _hub3ResponceTransactionType)
        {
            this.referentMarker = _referentMarker;
            this.komadaNaloga = _komadaNaloga;
            this.iznosNaloga = _iznosNaloga;
        }

        public void SetError(ErrorsValidation set)
        {
            this.errorsValidation = set;
        }

        // Properties
        public string ResponceCode
        {
            get
            {
                return this.responceCode;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
        }

        public decimal AmountReimbursementCash
        {
            get
            {
                return this.amountReimbursementCash;
            }
        }

        public string ReferentMarker
        {
            get
            {
                return this.referentMarker;
            }
        }

        public int KomadaNaloga
        {
            get
            {
                return this.komadaNaloga;
            }
        }

        public decimal IznosNaloga
        {
            get
            {
                return this.iznosNaloga;
            }
        }

        public HUB3ResponceTransactionType HUB3ResponceTransactionType
        {
            get
            {
                return this.hub3ResponceTransactionType;
            }
        }

        public ErrorsValidation ErrorsValidation
        {
            get
            {
                return this.errorsValidation;
            }
        }
    }
}
