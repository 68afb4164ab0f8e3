/*
 * Asks the operator for a withdrawal amount in a text dialog and wraps either the parsed decimal
 * or an error message in a DepositWithDrawForced.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    class DepositWithDrawForcedDialog : IDepositWithDrawForcedWrapper
    {
        public DepositWithDrawForced DepositWithDraw() 
        {
            UI.Forms.TextDialog textDlg = new UI.Forms.TextDialog("Upišite iznos", "Slanje izlaza novca ka poreskoj upravi");
            // Caps the input length at the digit count of long.MaxValue, which is 19 characters.
            textDlg.SetInputLengthRange(1, long.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length);
            textDlg.Password = false;
            textDlg.UseDecimalNumber = true;
            decimal amount = 0;

            if (textDlg.ShowDialog() == DialogResult.Cancel)
            {
                return new DepositWithDrawForced(new Errors("Odustali ste od slanje izlaza novca ka poreskoj upravi"));
            }

            try
            {
                // Any conversion failure under the local number format, such as bad text or a
                // value too large for decimal, becomes an error result instead of an exception.
                amount = Convert.ToDecimal(textDlg.DialogText,
                                                            Formats.Digits.Local);
            }
            catch
            {
                return new DepositWithDrawForced(new Errors("Uneti iznos nije u dozvoljenim granicama"));
            }

            return new DepositWithDrawForced(amount);
        }
    }
}
