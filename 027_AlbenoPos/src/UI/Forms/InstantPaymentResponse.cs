/*
 * Holds one instant-payment result in plain settable properties, filled by the converter methods
 * from the helper library's pay, status and return responses. A string-building property turns
 * most fields into labelled lines for display or logs.
 */
using System;
using System.Net;

namespace Albeno.Pos.UI.Forms
{
    class InstantPaymentResponse
    {
        public string CashRegisterID
        {
            get;
            set;
        }
        public string ErrorMessage
        {
            get;
            set;
        }
        public bool IsOK
        {
            get;
            set;
        }
        public string MerchantID
        {
            get;
            set;
        }
        public string RequestResponseType
        {
            get;
            set;
        }
        public string ResponseCode
        {
            get;
            set;
        }
        public string ResponseDescription
        {
            get;
            set;
        }
        public string TerminalID
        {
            get;
            set;
        }
        public decimal TransactionAmount
        {
            get;
            set;
        }
        public System.DateTime TransactionDateTime
        {
            get;
            set;
        }
        public string TransactionID
        {
            get;
            set;
        }
        public System.Net.HttpStatusCode httpStatusCode
        {
            get;
            set;
        }
        /// <summary>
        /// Set only by ConvertAuthorisation; the status and void conversions leave it null.
        /// </summary>
        public string RP_Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Made for logging purposes
        /// </summary>
        public string GetMessageString 
        {
            // Builds one "Name : value" line per property, each ending in Environment.NewLine. A
            // null string formats as an empty value, and RP_Tag is left out. string.Format uses
            // the current culture, so an amount of 12.5 may come out as "12,5" under some
            // cultures.
            get 
            {
                string _message = string.Empty;

                _message += string.Format("CashRegisterID : {0}", this.CashRegisterID) + Environment.NewLine;
                _message += string.Format("ErrorMessage : {0}", this.ErrorMessage) + Environment.NewLine;
                _message += string.Format("IsOK : {0}", this.IsOK) + Environment.NewLine;
                _message += string.Format("MerchantID : {0}", this.MerchantID) + Environment.NewLine;
                _message += string.Format("RequestResponseType : {0}", this.RequestResponseType) + Environment.NewLine;
                _message += string.Format("ResponseCode : {0}", this.ResponseCode) + Environment.NewLine;
                _message += string.Format("ResponseDescription : {0}", this.ResponseDescription) + Environment.NewLine;
                _message += string.Format("TerminalID : {0}", this.TerminalID) + Environment.NewLine;
                _message += string.Format("TransactionAmount : {0}", this.TransactionAmount) + Environment.NewLine;
                _message += string.Format("TransactionDateTime : {0}", this.TransactionDateTime) + Environment.NewLine;
                _message += string.Format("TransactionID : {0}", this.TransactionID) + Environment.NewLine;
                _message += string.Format("httpStatusCode : {0}", this.httpStatusCode) + Environment.NewLine;

                return _message;
            }
        }
    }
}
