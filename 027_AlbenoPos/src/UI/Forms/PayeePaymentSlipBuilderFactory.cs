/*
 * Chooses the payment-slip builder for a bar code type and gives the bar code length that each
 * type must match. Create wraps the builder that ubpPayerHelper.GetPayeePayment holds for the type
 * in a type-specific builder, and falls back to a null builder. RelevantBarcodeLength is used
 * alongside it to accept or reject a scanned code for the same type.
 */
using Albeno.Pos.SCO;
namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Pravljenje modela uplatnice prema tipu bar koda
    /// </summary>
    internal class PayeePaymentSlipBuilderFactory
    {
        
       /// <summary>
        /// Patern metod za pravljenje modela uplatnice
       /// </summary>
        /// <param name="payeePaymentSlipBarCodeType">Tip bar koda uplatnice</param>
        /// <returns>Vraća model u odgovarajućoj patern realizaciji</returns>
        public static IPayeePaymentSlipBuilder Create(PayeePaymentSlipBarCodeType payeePaymentSlipBarCodeType, UbpPayerHelper ubpPayerHelper) {

            // Holds the helper's builder for the chosen type, which the type-specific builder
            // receives as its inner builder.
            IPayeePaymentSlipBuilder payeePaymentSlipBuilder ;

            // Each supported type reads its own entry from the helper, so the helper must hold an
            // entry for any type it is asked for here.
            if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.TELENOR) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.TELENOR];
                return new TelenorPayeePaymentSlipBuilder(payeePaymentSlipBuilder);
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.INFOSTAN) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.INFOSTAN];
                return new InfostanPayeePaymentSlipBuilder(payeePaymentSlipBuilder);
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.EPS) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.EPS];
                return new EPSPayeePaymentSlipBuilder( payeePaymentSlipBuilder);
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.POSTA_NET) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.POSTA_NET];
                return new PttNetPayeePaymentSlipBuilder(payeePaymentSlipBuilder);
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.ORION_TELEKOM) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.ORION_TELEKOM];
                return new OrionPayeePaymentSlipBuilder(payeePaymentSlipBuilder);
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.JKP_INFORMATIKA) {
                payeePaymentSlipBuilder = ubpPayerHelper.GetPayeePayment[PayeePaymentSlipBarCodeType.JKP_INFORMATIKA];
                return new JkpInformatikaPayeePaymentSlipBuilder(payeePaymentSlipBuilder);
            }
            else
                return new NullPayeePaymentSlipBuilder();
        }

        /// <summary>
        /// Vraća dužinu bar koda koja je relevantna za dati tip
        /// </summary>
        /// <param name="payeePaymentSlipBarCodeType"></param>
        /// <returns></returns>
        public static int RelevantBarcodeLength(PayeePaymentSlipBarCodeType payeePaymentSlipBarCodeType) {
            // Lengths are compared with the bar code after trailing carriage returns are trimmed.
            // For example, an INFOSTAN scan must be 25 characters long.
            if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.TELENOR) {
                return 34;
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.INFOSTAN) {
                return 25;
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.EPS) {
                return 41;
            }
            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.POSTA_NET) {
                return 36;
            }

            else if (payeePaymentSlipBarCodeType == PayeePaymentSlipBarCodeType.JKP_INFORMATIKA) {
                return 14;
            }
            else
                return 34;
        }

    }
}
