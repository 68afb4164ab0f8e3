/*
 * Exposes the terminal's reply text unparsed as CommandResponse, copied from ActualMessage of
 * whatever response object is passed in.
 */
using System;
using System.Linq;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay.Messages {
    public class ePayCommandResponse : ePayResponseBaseEx {
        /// <summary>
        /// Response from ePay terminal
        /// </summary>
        public String CommandResponse {
            get;
            internal set;
        }


        internal ePayCommandResponse(IePayResponse rsp) : base(rsp) {
            CommandResponse = rsp.ActualMessage;
        }
    }
}
