using Point = System.Drawing.Point;
using System.Windows.Forms;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Shows the loyalty card just registered on the receipt: its owner and its number, in the
    /// Message popup; it closes on a click or Escape.
    /// </summary>
    internal class CardsInsert : Message
    {
        public CardsInsert(Albeno.Pos.CardsServer.Card card)
            : base(Strings.List[643], card.User == null ? string.Empty : card.User.Name, card.AlterTrack)
        {
        }

        public static void Show(IWin32Window owner, Host host, Albeno.Pos.CardsServer.Card card, IFiscal fiscal)
        {
            if (card == null || Albeno.Pos.SCO.Configuration.JE_SCO)
            {
                return;
            }

            using (CardsInsert dialog = new CardsInsert(card))
            {
                dialog.Location = new Point((Screen.PrimaryScreen.Bounds.Width - dialog.Width) / 2, (Screen.PrimaryScreen.Bounds.Height - dialog.Height) / 2);
                dialog.ShowDialog(owner);
            }
        }
    }
}
