/*
 * Computes the total discount on a draft receipt. It walks every item and, for each qualifying
 * line, adds the price reduction times the count, rounded to the configured decimals, plus any
 * stored redemption rounding differences. Any failure outside the per-field guards resets the
 * whole result to zero.
 */
using System.Linq;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.UI.Forms;
using log4net;
using VR_API;
using MITAVEL;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using ESIR_API;
using Microsoft.Win32;
using System.Net.NetworkInformation;

using System.Net.Http;
using System.Net.Http.Headers;
using ProfitAppAPIv2;

namespace Albeno.Pos.SCO
{ 
    class GetValues
    {
        /// <summary>
        /// Result starts at zero, so a draft with no items returns 0.
        /// </summary>
        internal static decimal GetDiscountAmount(Draft draft)
        {
            //return decimal zero
            decimal discount = 0;
            try
            {
                // A line counts only when its DateUser year is 2000 or earlier and its price
                // differs from the original price. Lines with equal prices add nothing, even with
                // round differences set.
                foreach (DraftItem draftitem in draft.Items)
                {
                    if (draftitem.DateUser.Year <= 2000 && draftitem.Fiscal.OriginalPrice != draftitem.Fiscal.Price)
                    {
                        // Each line is rounded on its own before summing. For example, with 2
                        // decimals, original 100.00, price 89.995 and count 3 give 30.015, which
                        // rounds away from zero to 30.02.
                        discount += decimal.Round((draftitem.Fiscal.OriginalPrice - draftitem.Fiscal.Price) * draftitem.Count, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                        // Each round difference is read in its own guard, so a failure on one
                        // still keeps the line's main discount and the other difference.
                        try
                        {
                            if (draftitem.Fiscal.DiscountRedemptionRoundDifference != 0)
                            {
                                discount += draftitem.Fiscal.DiscountRedemptionRoundDifference;
                            }
                        }
                        catch { }
                        try
                        {
                            if (draftitem.Fiscal.DiscountBonusRedemptionRoundDifference != 0)
                            {
                                discount += draftitem.Fiscal.DiscountBonusRedemptionRoundDifference;
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { discount = 0; }
            // Any exception while iterating is caught above and returns 0 rather than a partial
            // sum.
            return discount;
        }
           
    }
}
