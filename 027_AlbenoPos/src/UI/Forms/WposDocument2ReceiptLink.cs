/*
 * Builds, once in the constructor, the values that tie a document to a fiscal receipt: a link made
 * by filling a format string with sector, point and receipt, and a fiscal receipt number and its
 * string from the generator. A GUID string is added later by ReceiptGuidSetter. A failure in
 * formatting or generation is logged and leaves the empty or zero default instead of throwing.
 * ParameterHelperRawManager hands out its buffer only when asked with its own procedure name,
 * ignoring case. ParameterHelperRawManagerNone always answers empty and serves as the default
 * manager.
 */
using System;

using Albeno.Pos.Hosts;

using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.UI.Forms
{
    internal class WposDocument2ReceiptLink : IWposDocument2ReceiptLink
    {
        /// <summary>
        /// Defaults are kept when a construction step fails, so readers see empty strings or zero
        /// rather than null.
        /// </summary>
        private string getLink = string.Empty;
        private int korid = 0;
        private string fiskalniBrojRacuna = string.Empty;
        private int fiskalniRedniBroj = 0;
        private string receiptGuidString = string.Empty;
        private IParameterHelperRawManager parameterHelpManager = new ParameterHelperRawManagerNone();

        /// <summary>
        /// Delegates with the always-empty manager, so ParameterHelpManager is set on this path as
        /// well.
        /// </summary>
        internal WposDocument2ReceiptLink(string sector, string point, string receipt, int korid, string ss, IGenerateFiscalizationReceiptId generateFiscalizationReceiptId)
            :this(sector, point, receipt, korid, ss, generateFiscalizationReceiptId, new ParameterHelperRawManagerNone())
        {
        }

        /// <summary>
        /// Formatting and fiscal numbering sit in separate try blocks, so a failure in one does not
        /// stop the other.
        /// </summary>
        internal WposDocument2ReceiptLink(string sector, string point, string receipt, int korid, string ss, IGenerateFiscalizationReceiptId generateFiscalizationReceiptId, IParameterHelperRawManager parameterHelpManager)
        {
            try
            {
                this.korid = korid;
                if (string.IsNullOrEmpty(ss))
                {
                    getLink = string.Empty;
                }
                else
                {
                    // Placeholders {0}, {1} and {2} take sector, point and receipt. For example,
                    // "{0}-{1}-{2}" with "S", "P" and "R" gives "S-P-R". A malformed format throws
                    // into the catch, which logs and leaves the link empty.
                    getLink = string.Format(ss, sector, point, receipt);
                }
            }
            catch
            {
                Albeno.Pos.Logger.Log.Warn(string.Format("An error while attempting to format document2receiptLink parameter: SS-5752 {0}", ss));
                getLink = string.Empty;
            }

            try
            {
                // Generate runs only when the fiscal sequence number is positive. Otherwise the
                // number string stays empty. Any exception resets both values to empty or zero.
                fiskalniRedniBroj = generateFiscalizationReceiptId.GetFiscalReceipt(true);
                if (fiskalniRedniBroj > 0)
                {
                    fiskalniBrojRacuna = generateFiscalizationReceiptId.Generate(true);
                }
            }
            catch
            {
                Albeno.Pos.Logger.Log.Warn("An error while attempting to format document2receiptLink parameter: Fiskalni broj racuna");
                fiskalniRedniBroj = 0;
                fiskalniBrojRacuna = string.Empty;
            }
            // This is assigned after both try blocks, so it is set even when formatting fails or
            // the format is empty.
            this.parameterHelpManager = parameterHelpManager;
        }

        /// <summary>
        /// The stored string is the Guid's default hyphenated 36-character form; if ToString fails
        /// it stays empty.
        /// </summary>
        public void ReceiptGuidSetter(System.Guid guidReceipt)
        {
            try
            {
                receiptGuidString = guidReceipt.ToString();
            }
            catch
            {
                receiptGuidString = string.Empty;
            }
        }

        public string GetLink
        {
            get
            {
                return getLink;
            }
        }

        public int KorId
        {
            get
            {
                return korid;
            }
        }

        public string FiskalniBrojRacuna
        {
            get
            {
                return fiskalniBrojRacuna;
            }
        }

        public int FiskalniRedniBroj
        {
            get
            {
                return fiskalniRedniBroj;
            }
        }


        public string ReceiptGuidString
        {
            get
            {
                return receiptGuidString;
            }
        }

        public IParameterHelperRawManager ParameterHelpManager
        {
            get
            {
                return parameterHelpManager;
            }
        }
    }

    internal class ParameterHelperRawManager : IParameterHelperRawManager
    {
        private string buffer;
        private string targetProcedure;

        internal ParameterHelperRawManager(string buffer, string targetProcedure)
        {
            this.targetProcedure = targetProcedure;
            this.buffer = buffer;
        }

        /// <summary>
        /// Both names are lowercased before comparing, so "SaveDoc" matches "savedoc". Any other
        /// name gets an empty string instead of the buffer.
        /// </summary>
        public string Buffer(string procedureCheck)
        {
            if (procedureCheck.ToLower() != targetProcedure.ToLower())
            {
                return string.Empty;
            }
            return buffer;
        }
    }

    /// <summary>
    /// Used when no buffer applies: every procedure name gets an empty string.
    /// </summary>
    internal class ParameterHelperRawManagerNone : IParameterHelperRawManager
    {
        public string Buffer(string procedureCheck)
        {
            return string.Empty;
        }
    }
}
