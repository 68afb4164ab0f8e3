/*
 * Turns an online fiscalization result into a RegisterReceiptResultType once, in the constructor,
 * and keeps that value. ResultType only returns the stored value; the adaptee is not read again
 * after construction.
 */
namespace Albeno.Pos.Devices
{
    using System.Net;

    internal class AdapterRegisterResultType : IAdapterRegisterResultType
    {
        private IAdapterFiscOnLineResultType adaptee = null;
        private RegisterReceiptResultType result = RegisterReceiptResultType.UnknowError;

        internal AdapterRegisterResultType(IAdapterFiscOnLineResultType adaptee)
        {
            this.adaptee = adaptee;
            this.result = Get();
        }

        /// <summary>
        /// Mapping order: a null adaptee gives None, and an OK result gives FiscalizedOk whatever
        /// its status. A failed result with 503 gives FiscalizeOffLine and one with 500 gives
        /// FiscalizeError. Any other failing status, for example 400, falls through to UnknowError.
        /// </summary>
        private RegisterReceiptResultType Get()
        {
            if (adaptee == null) return RegisterReceiptResultType.None;
            if (adaptee.IsOK)
            {
                return RegisterReceiptResultType.FiscalizedOk;
            }
            if (!adaptee.IsOK)
            {
                if(adaptee.GetHttpStatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    return RegisterReceiptResultType.FiscalizeOffLine;
                }
                if(adaptee.GetHttpStatusCode == HttpStatusCode.InternalServerError)
                {
                    return RegisterReceiptResultType.FiscalizeError;
                }
            }
            return RegisterReceiptResultType.UnknowError;
        }

        public RegisterReceiptResultType ResultType 
        { 
            get { return result; }
        }
    }
}
