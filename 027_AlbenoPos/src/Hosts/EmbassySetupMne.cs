/*
 * Runs the embassy setup before a bill. It validates the sale, lets the user pick a VAT-filtered
 * partner, asks for an identification number and asks for confirmation. Cancelling the partner
 * selection, leaving the number empty or declining the confirmation resets the proxy and returns
 * false. On true, the chosen partner, the prepared comment and a due date stay in the proxy, which
 * callers read through PartnersProxyGet along with PaidsEvent and EmbassiesNonFiscalModel.
 */
namespace Albeno.Pos.Hosts
{
    using System;
    using System.Windows.Forms;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Forms;
    
    class EmbassySetupMne : IEmbassySetup
    {
        private EmbassySetupType setupType;
        private bool paidsEvent;
        private EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel;
        private Host host;
        private decimal total;
        /// <summary>
        /// Created once per instance and filled by Execute; PartnersProxyGet returns this same
        /// object.
        /// </summary>
        private PartnersProxy partnerProxy = new PartnersProxy();

        internal EmbassySetupMne(Host host, decimal total)
        {
            this.host = host;
            this.total = total;
        }

        public bool Execute(Master owner)
        {
            IEmbassySetupValidate validator = new EmbassySetupValidate(this.host, this.total);
            Errors message = validator.Validate();

            if (message != null)
            {
                MessageAlert.Show(owner, message.Message);

                return false;
            }

            // Result is read only after this selection, and only when the selection was not
            // cancelled.
            this.partnerProxy.DoSet(host, owner, false, PartnersProxyFilter.FilterVat);

            if (this.partnerProxy.PartnersResultProxy.ResultStatus == Partners.ResultStatusType.Cancel)
            {
                this.partnerProxy.DoReset();
                return false;
            }

            TextBoxInputEmbassyList textBoxInputEmbassyList = new TextBoxInputEmbassyList(this.partnerProxy.PartnersResultProxy.Result.PartnerInfo.ExemptFromVats, owner);
            ITextBoxInputUtil textBoxInputUtil = textBoxInputEmbassyList.InputUtil();
            TextBoxInputLetterNumericGeneric input = new TextBoxInputLetterNumericGeneric(textBoxInputUtil);
            input.ShowDialog(owner);
            string identificationNumber = input.Buffer;

            // The confirmation prompt appears only for a non-empty number, because || stops at the
            // length check.
            if (identificationNumber.Length == 0 || !Permit.Show(owner, this.partnerProxy.PartnersResultProxy.Result.Name + Environment.NewLine + "(" + identificationNumber + ")", "Da li želite da kreirate račun?"))
            {
                this.partnerProxy.DoReset();
                return false;
            }

            // A value without commas becomes ",,value" before it is stored as the comment.
            identificationNumber = textBoxInputEmbassyList.BufferPrepare(identificationNumber);

            this.partnerProxy.Comment = identificationNumber;
            this.partnerProxy.PartnersResultProxy.Result.PartnerInfo.DateDue = DateTime.Now;

            // These two fields are set only on success, so a false return leaves them as they
            // were.
            this.embassiesNonFiscalModel = EmbassiesNonFiscalModelConfiguration.Embassy;
            this.paidsEvent = true;

            return true;
        }

        public EmbassySetupType SetupType
        {
            get { return this.setupType; }
        }

        public bool PaidsEvent
        {
            get { return this.paidsEvent; }
        }

        public EmbassiesNonFiscalModelConfiguration EmbassiesNonFiscalModel
        {
            get { return this.embassiesNonFiscalModel; }
        }

        public PartnersProxy PartnersProxyGet
        {
            get { return this.partnerProxy; }
        }
    }
}
