/*
 * Turns the fields of one LPFRInfoForESIR object into display text for the monitor form. The
 * object is fetched once, in the constructor, from ESIR_API.Configuration.GetLPFRInfo, and each
 * method reads its own field when it is called. Check-style methods return an LpfrInfoHelperStatus
 * that pairs a message with a pass flag. Plain methods return a string and put a single space in
 * place of a null or empty text field. Numeric, date and list reads sit inside try/catch blocks
 * and fall back to a space, zero, an empty list or a not-activated result, so their exceptions do
 * not reach the form.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.Collections.Generic;
    using ESIR_API;
    using Albeno.Fiscal.Srb;

    /// <summary>
    /// LPFR INFO HELPER
    /// </summary>
    internal class LpfrInfoHelper
    {
        /// <summary>
        /// The lpfr info
        /// </summary>
        private readonly Albeno.Fiscal.Srb.LPFRInfoForESIR lpfrInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="LpfrInfoHelper" /> class.
        /// </summary>
        internal LpfrInfoHelper()
        {
            // Every later method reads from this one reference. The text-field methods have no
            // try/catch and would throw if it were null, while the guarded methods would return
            // their fallback instead.
            lpfrInfo = ESIR_API.Configuration.GetLPFRInfo;
        }

        /// <summary>
        /// Status
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus LPFRStatus()
        {
            // Null and empty are treated alike and give NEAKTIVAN with a false flag; any other
            // text is returned as it is with a true flag.
            if (string.IsNullOrEmpty(lpfrInfo.LPFRStatus))
            {
                return new LpfrInfoHelperStatus("NEAKTIVAN", false);
            }

            return new LpfrInfoHelperStatus(lpfrInfo.LPFRStatus, true);
        }

        /// <summary>
        /// Card reader name
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus CardReaderName()
        {
            if (string.IsNullOrEmpty(lpfrInfo.CardReaderName))
            {
                return new LpfrInfoHelperStatus("Čitač kartica NIJE prepoznat", false);
            }

            // For example, a reader named R1 gives "Čitač kartica prepoznat(R1)", with no space
            // before the parenthesis, flagged true.
            return new LpfrInfoHelperStatus(
                string.Format("Čitač kartica prepoznat({0})", lpfrInfo.CardReaderName),
                true);
        }

        /// <summary>
        /// SE present
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus SEPresent()
        {
            // The bool is mapped straight to a fixed message with the same flag; LPFRInitialized
            // and PinEntered follow the same pattern.
            if (!this.lpfrInfo.SEPresent)
            {
                return new LpfrInfoHelperStatus("Bezbednosni element NIJE prisutan", false);
            }

            return new LpfrInfoHelperStatus("Bezbednosni element prisutan", true);
        }

        /// <summary>
        /// LPFR initialized
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus LPFRInitialized()
        {
            if (!this.lpfrInfo.LPFRInitialised)
            {
                return new LpfrInfoHelperStatus("L-PFR NIJE inicijalizovan", false);
            }

            return new LpfrInfoHelperStatus("L-PFR je inicijalizovan", true);
        }

        /// <summary>
        /// PIN entered
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus PinEntered()
        {
            if (!this.lpfrInfo.PinEntered)
            {
                return new LpfrInfoHelperStatus("PIN NIJE unet", false);
            }

            return new LpfrInfoHelperStatus("PIN je unet", true);
        }

        /// <summary>
        /// User device name
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus UserDeviceName()
        {
            // An empty name gives NEPOZNATO with a false flag; the form shows only this text and
            // ignores the flag.
            if (string.IsNullOrEmpty(this.lpfrInfo.UserDeviceName))
            {
                return new LpfrInfoHelperStatus("NEPOZNATO", false);
            }

            return new LpfrInfoHelperStatus(this.lpfrInfo.UserDeviceName, true);
        }

        /// <summary>
        /// Number of unsent documents
        /// </summary>
        /// <returns>String</returns>
        internal string NumberOfUnsentDocuments()
        {
            var returnValue = string.Empty;

            // The initial string.Empty is never returned. The try either assigns the count as text
            // (3 becomes "3"), or the catch assigns a single space.
            try
            {
                returnValue = this.lpfrInfo.NumberOfUnsentDocuments.ToString();
            }
            catch (Exception)
            {
                returnValue = " ";
            }

            return returnValue;
        }

        /// <summary>
        /// SE expire date
        /// </summary>
        /// <returns>String</returns>
        internal string SeExpireDate()
        {
            var returnValue = string.Empty;

            try
            {
                // A null date is not blanked but replaced by 1 January 1900, so it shows as
                // 01.01.1900 00:00:00; only an exception gives a single space.
                var dateTime = this.lpfrInfo.SeExpireDate ?? new DateTime(1900, 1, 1);
                returnValue = dateTime.ToString("dd.MM.yyyy HH:mm:ss");
            }
            catch (Exception)
            {
                returnValue = " ";
            }

            return returnValue;
        }

        /// <summary>
        /// Business name
        /// </summary>
        /// <returns>String</returns>
        internal string BusinessName()
        {
            // As with every text field here, null or empty becomes a single space, so the form's
            // value column never receives an empty string from these methods.
            if (string.IsNullOrEmpty(this.lpfrInfo.BusinessName))
            {
                return " ";
            }

            return this.lpfrInfo.BusinessName;
        }

        /// <summary>
        /// Uid
        /// </summary>
        /// <returns>String</returns>
        internal string Uid()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.Uid))
            {
                return " ";
            }

            return this.lpfrInfo.Uid;
        }

        /// <summary>
        /// Location name
        /// </summary>
        /// <returns>String</returns>
        internal string LocationName()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.LocationName))
            {
                return " ";
            }

            return this.lpfrInfo.LocationName;
        }

        /// <summary>
        /// Tin
        /// </summary>
        /// <returns>String</returns>
        internal string Tin()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.Tin))
            {
                return " ";
            }

            return this.lpfrInfo.Tin;
        }

        /// <summary>
        /// Address
        /// </summary>
        /// <returns>String</returns>
        internal string Address()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.Address))
            {
                return " ";
            }

            return this.lpfrInfo.Address;
        }

        /// <summary>
        /// District
        /// </summary>
        /// <returns>String</returns>
        internal string District()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.District))
            {
                return " ";
            }

            return this.lpfrInfo.District;
        }

        /// <summary>
        /// Total limit
        /// </summary>
        /// <returns>String</returns>
        internal string TotalLimit()
        {
            decimal total;
            // Any exception while reading gives 0, which formats as 0.00. N2 uses the current
            // culture, so 1234.5 shows as 1,234.50 under en-US and with different separators under
            // other cultures.
            try
            {
                total = this.lpfrInfo.TotalLimit;
            }
            catch
            {
                total = 0;
            }

            return total.ToString("N2");
        }

        /// <summary>
        /// Current limit
        /// </summary>
        /// <returns>String</returns>
        internal string CurrentLimit()
        {
            decimal cur;
            try
            {
                // Same fallback and formatting as TotalLimit.
                cur = this.lpfrInfo.CurrentLimit;
            }
            catch
            {
                cur = 0;
            }

            return cur.ToString("N2");
        }

        /// <summary>
        /// Tax core environment
        /// </summary>
        /// <returns>String</returns>
        internal string TaxCoreEnvironment()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.TaxCoreEnvironment))
            {
                return " ";
            }

            return this.lpfrInfo.TaxCoreEnvironment;
        }

        /// <summary>
        /// Licence activated
        /// </summary>
        /// <returns>LpfrInfoHelperStatus</returns>
        internal LpfrInfoHelperStatus LicenceActivated()
        {
            // Starts as an empty status with a false flag, but both the try and the catch
            // overwrite it before the return.
            var returnValue = new LpfrInfoHelperStatus(string.Empty, false);

            try
            {
                // Null maps to 1 January 1900, and any date whose year is 1900 counts as not
                // activated. Any other date is shown in dd.MM.yyyy HH:mm:ss form inside the
                // message, with a true flag.
                var dateTime = this.lpfrInfo.LicenceActivated ?? new DateTime(1900, 1, 1);
                if (dateTime.Year == 1900)
                {
                    returnValue = new LpfrInfoHelperStatus("Licenca NIJE aktivirana!", false);
                }
                else
                {
                    returnValue = new LpfrInfoHelperStatus(
                        string.Format("Licenca aktivirana ({0})", dateTime.ToString("dd.MM.yyyy HH:mm:ss")),
                        true);
                }
            }
            catch (Exception)
            {
                returnValue = new LpfrInfoHelperStatus("Licenca NIJE aktivirana!", false);
            }

            return returnValue;
        }

        /// <summary>
        /// Web site addresses
        /// </summary>
        /// <returns>IList string</returns>
        internal IList<string> WebSiteAddresses()
        {
            // A null list, an empty list and an exception all give a new empty list, so FillConfig
            // can iterate the result without a null check.
            try
            {
                if (this.lpfrInfo.WebSiteAddresses != null && this.lpfrInfo.WebSiteAddresses.Count > 0)
                {
                    return this.lpfrInfo.WebSiteAddresses;
                }

                return new List<string>();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Software version
        /// </summary>
        /// <returns>String</returns>
        internal string SoftwareVersion()
        {
            // Same null-or-empty rule as the other text fields.
            if (string.IsNullOrEmpty(this.lpfrInfo.SoftwareVersion))
            {
                return " ";
            }

            return this.lpfrInfo.SoftwareVersion;
        }

        /// <summary>
        /// Serial number
        /// </summary>
        /// <returns>String</returns>
        internal string SerialNumber()
        {
            if (string.IsNullOrEmpty(this.lpfrInfo.SerialNumber))
            {
                return " ";
            }

            return this.lpfrInfo.SerialNumber;
        }

        /// <summary>
        /// Last invoice number
        /// </summary>
        /// <returns>String</returns>
        internal string LastInvoiceNumber()
        {
            // Same null-or-empty rule as the other text fields; the form shows the result under
            // the last fiscalised document label.
            if (string.IsNullOrEmpty(this.lpfrInfo.LastInvoiceNumber))
            {
                return " ";
            }

            return this.lpfrInfo.LastInvoiceNumber;
        }
    }
}
