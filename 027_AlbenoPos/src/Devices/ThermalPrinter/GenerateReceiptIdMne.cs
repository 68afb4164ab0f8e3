/*
 * Builds fiscal receipt identifiers from a business unit code, a counter value and a TCR code. It
 * also exposes the counter value on its own.
 */
using System;
using Albeno.Pos.Configuration;


namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class GenerateReceiptIdMne : IGenerateFiscalizationReceiptId
    {
        private string puBusinessUnitCode;
        private string puTcrCode;

        internal GenerateReceiptIdMne(string puBusinessUnitCode, string puTcrCode)
        {
            this.puBusinessUnitCode = puBusinessUnitCode;
            this.puTcrCode = puTcrCode;
        }

        public string Generate(bool suggest)
        {
            // suggest chooses the suggested counter, called with -2. Otherwise the current real
            // counter is used.
            int numberReal = suggest
                ? OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(-2)
                : OnLineFiscalizationReceiptCounter.GetFiscalReceiptCurrentReal();

            // The format is unit/number/year/TCR, upper-cased, with the year taken from the local
            // clock at call time. For example, "ab1", 57 and "xy" give "AB1/57/<year>/XY".
            return string.Format("{0}/{1}/{2}/{3}", puBusinessUnitCode, numberReal, DateTime.Now.Year, puTcrCode).ToUpper();
        }

        /// <summary>
        /// Makes the same counter choice as Generate but returns only the number.
        /// </summary>
        public int GetFiscalReceipt(bool suggest)
        {
            if (!suggest)
                return OnLineFiscalizationReceiptCounter.GetFiscalReceiptCurrentReal();

            return OnLineFiscalizationReceiptCounter.GetFiscalReceiptSugested(-2);
        }
    }
}
