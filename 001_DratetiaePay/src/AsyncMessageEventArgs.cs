using System;
using Dratetia.ePay.Messages.Async;

namespace Dratetia.ePay
{
    /// <summary>
    /// Carries an async terminal message to ePayInterface's listeners. The subclasses below are
    /// raised by the events for info, card reader and PIN pad messages.
    /// </summary>
    public class AsyncMessageEventArgs : EventArgs
    {
        public IePayAsnycMessage Message { get; private set; }

        internal AsyncMessageEventArgs(IePayAsnycMessage message)
        {
            Message = message;
        }
    }

    public class InfoMessageEventArgs : AsyncMessageEventArgs
    {
        internal InfoMessageEventArgs(ePayInfoMsg message) : base(message)
        {
        }
    }

    public class CardReaderStatusEventArgs : AsyncMessageEventArgs
    {
        internal CardReaderStatusEventArgs(ePayCardReaderStatusMsg message) : base(message)
        {
        }
    }

    public class PinPadStatusEventArgs : AsyncMessageEventArgs
    {
        internal PinPadStatusEventArgs(ePayPinPadStatusMsg message) : base(message)
        {
        }
    }
}
