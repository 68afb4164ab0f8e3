using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal class EsirNotificator
    {
        internal static void Show(string info, string title, ToolTipIcon tipIcon)
        {
            NotifyIcon notifier = new NotifyIcon
            {
                Visible = true,
                Icon = tipIcon == ToolTipIcon.Error ? SystemIcons.Error : SystemIcons.Information,
                BalloonTipIcon = tipIcon,
                BalloonTipTitle = title,
                BalloonTipText = info
            };
            notifier.Text = "Albeno ESIR";
            notifier.Tag = "Albeno ESIR";
            // The NotifyIcon is disposed right after the balloon is requested, so the tray icon
            // can vanish before the 3000 ms timeout ends.
            notifier.ShowBalloonTip(3000);
            notifier.Dispose();
        }
    }
}
