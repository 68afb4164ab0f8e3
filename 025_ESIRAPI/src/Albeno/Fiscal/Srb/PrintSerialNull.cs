/*
 * Provides an IPrinter that does no printing. StartPrinter, PrintReceipt and PrintText report
 * success by returning null, while StopPrinter and ResetPrinter do nothing. Started is always
 * true, so callers treat the printer as ready. PrinterProtocolFactory returns it for any
 * ProtocolType other than PrintSerialDirect.
 */
using DLLInterface;
using ESIR_API.Print;

namespace Albeno.Fiscal.Srb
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
            {
                OnMessageReceived(this, messageReceivedDisplay);
            }
        }

        public void ResetPrinter()
        {
            
        }
    }
}
