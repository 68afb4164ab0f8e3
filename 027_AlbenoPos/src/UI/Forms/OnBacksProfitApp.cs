/*
 * Splits the refund for a new receipt between the sector's ProfitApp payment and cash.
 * GetPaymentCollection gives ProfitApp the amount by which the ProfitApp response exceeds the
 * original total. Cash covers what remains of the new total.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using System;

namespace Albeno.Pos.UI.Forms
{
    class OnBacksProfitApp : IOnBacksPaymentCollection
    {
        private ProfitAppResponseOnBacks profitAppOnBacks;
        private decimal totalOnBacks;
        private Host host;

        internal OnBacksProfitApp(ProfitAppResponseOnBacks profitAppOnBacks, decimal totalOnBacks, Host host)
        {
            this.profitAppOnBacks = profitAppOnBacks;
            this.totalOnBacks = totalOnBacks;
            this.host = host;
        }

        public PaymentCollection GetPaymentCollection(decimal backsNewTotal)
        {
            // Rounded to the configured number of decimals, with midpoints away from zero.
            // Example: ProfitAppAmount 120 and totalOnBacks 100 give a difference of 20; with
            // backsNewTotal 50, cash is 30.
            decimal difference = Decimal.Round(profitAppOnBacks.ProfitAppAmount - totalOnBacks,  RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
            // A ProfitApp amount below the original total yields no ProfitApp share, so all of the
            // new total goes to cash.
            if(difference < 0)
            {
                difference = 0;
            }
            decimal cash = Decimal.Round(backsNewTotal - difference, RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);

            PaymentCollection payments = new PaymentCollection();
            if (difference > 0)
            {
                Payment payment = new Payment(host.User.Point.Sector.ProfitApp.Id, difference, host.User.Point.Sector.ProfitApp.Fiscal, (EftTransactionDataReceived)null);
                payments.Add(payment);
            }
            // When the difference covers the whole new total, cash is zero or negative and no cash
            // payment is added. The collection can therefore come back empty.
            if (cash > 0)
            {
                Payment payment = new Payment(host.User.Point.Sector.Cashs.Id, cash, PaymentType.Cash);
                payments.Add(payment);
            }
            return payments;
        }
    }
}
