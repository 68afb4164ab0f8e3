/*
 * Event arguments pairing a message fixed at construction with a settable Buffer string.
 */
using System;
namespace ESIR_API
{
    public class PinRequiredEventArgs : EventArgs
    {
        private string message;
        private string buffer;
        public PinRequiredEventArgs(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Stays null until assigned; nothing here checks or changes the value.
        /// </summary>
        public string Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
