/*
 * Maps a terminal authorization response to a gift-card slip for a printer width. Message returns
 * a fixed caption, and each SlipPrintManager call builds a new NonFiscalPrintBullGift from the
 * stored host, response and width.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class GiftSlipGenerator : ILastTransactionDataSlipGenerator 
    {
        private readonly Host host;
        private readonly AuthorizationReponse responce;
        private readonly int width;

        internal GiftSlipGenerator(Host host, AuthorizationReponse responce, int width)
        {
            this.host = host;
            this.responce = responce;
            this.width = width;
        }

        public string Message
        {
            get { return "Gift kartica"; }
        }

        /// <summary>
        /// A new print manager is created on every call, so no slip state is shared between calls.
        /// </summary>
        public INonFiscalPrintManager SlipPrintManager()
        {
            return new NonFiscalPrintBullGift(host, responce, width);
        }
    }
}
