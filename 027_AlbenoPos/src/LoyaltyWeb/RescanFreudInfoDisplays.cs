/*
 * Shows the outcome of a fraud rescan of the basket. The factory chooses the display by rescan
 * type. After a full rescan, it shows the list of differences if there are any, and otherwise a
 * short message to collect payment. Any other rescan type gets a fixed warning message. Both
 * displays show over the owner window passed to Show.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using System.Drawing;
using System.Collections.Generic;

namespace Albeno.Pos.LoyaltyWeb
{
    class RescanFreudMessageDisplay : IRescanFreudInfoDisplay
    {
        private string msg;

        internal RescanFreudMessageDisplay(string msg)
        {
            this.msg = msg;
        }

        /// <summary>
        /// The default text warns that items sent for checking stay in the list and that every
        /// other basket item must still be scanned.
        /// </summary>
        internal RescanFreudMessageDisplay()
        {
            this.msg = "Provera potrošačke korpe vratila je razlike. Artikli koje ste poslali na proveru ostaju u listi!"
                + System.Environment.NewLine + System.Environment.NewLine +
                "OBAVEZNO ODSKENIRAJTE SVE OSTALE ARTIKLE IZ KORPE!"
                ;
        }

        public void Show(System.Windows.Forms.IWin32Window owner)
        {
            // The alert is half the primary screen's width and 200 pixels high, with its text
            // centred.
            MessageAlert.Show(owner, this.msg, Colors.Black, Colors.GrayLight, Colors.GrayLight, Colors.Red, Fonts.Bold14, new System.Drawing.Size((int)(Screen.PrimaryScreen.Bounds.Width * 0.5f), 200), ContentAlignment.MiddleCenter, true);
        }
    }

    class RescanFreudListDisplay : IRescanFreudInfoDisplay
    {
        private IList<ItemPreview> GetItemPreview;

        internal RescanFreudListDisplay(IList<ItemPreview> GetItemPreview)
        {
            this.GetItemPreview = GetItemPreview;
        }

        public void Show(System.Windows.Forms.IWin32Window owner)
        {
            // The using block disposes the preview form once its modal dialog closes.
            using (var scannedItemsPreview = new ScannedItemsPreview(this.GetItemPreview, "Uočene su razlike!".ToUpper(), "Naplatite račun", string.Empty, string.Empty, 3, "Lista razlika nakon pune provere".ToUpper()))
            {
                scannedItemsPreview.ShowDialog(owner);
            }
        }
    }

    class RescanFreudDisplayFactory
    {
        internal IRescanFreudInfoDisplay Create(FraudRescanType rescanType, ErrorsFraudManagementScanResponse scanResponse)
        {
            // Only a full rescan can produce the differences list; every other type falls through
            // to the default warning below.
            if (rescanType == FraudRescanType.FullRescan)
            {
                if (scanResponse.Differences.Count > 0)
                {
                    return new RescanFreudListDisplay(scanResponse.Differences);
                }
                else
                {
                    return new RescanFreudMessageDisplay("Naplatite račun.");
                }

            }

            return new RescanFreudMessageDisplay();
        }
    }
}
