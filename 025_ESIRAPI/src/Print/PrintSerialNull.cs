/*
 * Acts as a printer that does nothing. Every Errors-returning call succeeds with null, StopPrinter
 * and ResetPrinter are empty, and Started is always true. OnMessageReceived is declared, but
 * nothing in this class raises it.
 */
using System.IO.Ports;

namespace ESIR_API.Print
{
    public class PrintSerialNull : IPrinter
    {

        public Errors StartPrinter()
        {
            return null;
        }

        public Errors PrintReceipt(IByteArrayBuilder builder)
        {
            return null;
        }

        public Errors PrintText(string buffer)
        {
            return null;
        }

        public void StopPrinter()
        {
        }

        public bool Started
        {
            get
            {
                return true;
            }
        }

        public event OnMessageReceivedHandler OnMessageReceived;
        protected virtual void OnFiscalizationMessageReceived(MessageReceivedDisplay messageReceivedDisplay)
        {
            if (OnMessageReceived != null && messageReceivedDisplay != null)
                OnMessageReceived(this, messageReceivedDisplay);
        }

        public void ResetPrinter()
        {
        }
    }
}
