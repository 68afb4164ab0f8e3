/*
 * Keeps a constructor string and exposes it through BufferWrapped once ValidateMethod has accepted
 * it.
 */
using System;

namespace Albeno.Pos.Devices
{
    class ReceiptFiscalParameterClean : IReceiptFiscalStringHelper
    {
        private string reader;

        private string input;

        public ReceiptFiscalParameterClean(string input) 
        {
            this.input = input;
        }

        public Errors ValidateMethod()
        {
            if (!string.IsNullOrEmpty(input))
            {
                reader = input;
            }
            return null;
        }

        /// <summary>
        /// Returns null before ValidateMethod runs or when input was null or empty.
        /// </summary>
        public String BufferWrapped()
        {
            return reader;
        }
    }
}
