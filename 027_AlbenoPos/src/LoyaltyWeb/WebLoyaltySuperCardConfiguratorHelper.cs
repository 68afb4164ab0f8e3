/*
 * Builds the transaction code for a SuperCard loyalty receipt from the sector, point, receipt id
 * and receipt open time. The parts are written as sector, point, timestamp, receipt id, in that
 * order. Sector and point are padded to five digits unless the validator's configuration uses
 * currency code eur.
 */
using System;
namespace Albeno.Pos.LoyaltyWeb
{
    internal class WebLoyaltySuperCardConfiguratorHelper
    {
        internal static string GetTransactionCodeSuperCard(ILoyaltyCardValidator loyaltyCardValidator, int sectorId, int point, long receiptId, DateTime dateTimeParsed)
        {
            var convertedDateTimeParsed = dateTimeParsed == DateTime.MinValue ? string.Empty: DateTimeParseHelper(dateTimeParsed);

            // Format index 3 comes before 2, so the timestamp precedes the receipt id; sector 12,
            // point 3, receipt 4567 and no date give "00012000034567".
            string transCode = string.Format("{0}{1}{3}{2}", sectorId.ToString("D5"), point.ToString("D5"), receiptId, convertedDateTimeParsed);
            try
            {
                ILoyaltyCardConfiguration loyaltyCardConfiguration = loyaltyCardValidator is LoyaltySuperCardValidator ? ((LoyaltySuperCardValidator) loyaltyCardValidator).Configuration : null;
                // Only a LoyaltySuperCardValidator with currency "eur" gets unpadded parts, giving
                // "1234567" in the same example; any exception here keeps the padded code.
                if (loyaltyCardConfiguration != null && loyaltyCardConfiguration.CurrencyCode.ToLower() == "eur")
                    transCode = string.Format("{0}{1}{3}{2}", sectorId, point, receiptId, convertedDateTimeParsed);
            }
            catch
            {
            }
            return transCode;
        }

        /// <summary>
        /// Produces yyyyMMddHHmmss by prefixing "0" to single-digit fields; the year is written
        /// unpadded.
        /// </summary>
        internal static string DateTimeParseHelper(DateTime openReceiptDateTime)
        {
            try
            {
                int year = openReceiptDateTime.Year;
                int month = openReceiptDateTime.Month;
                int day = openReceiptDateTime.Day;
                int hour = openReceiptDateTime.Hour;
                int minute = openReceiptDateTime.Minute;
                int second = openReceiptDateTime.Second;
                string convertedDateTimeParsed = string.Format("{0}{1}{2}{3}{4}{5}", year, (month < 10 ? "0" : "") + month, (day < 10 ? "0" : "") + day, (hour < 10 ? "0" : "") + hour, (minute < 10 ? "0" : "") + minute, (second < 10 ? "0" : "") + second);
                return convertedDateTimeParsed;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
