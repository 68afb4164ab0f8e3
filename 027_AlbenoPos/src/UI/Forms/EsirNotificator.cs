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
            // The NotifyIcon is disposed once the balloon is closed or clicked, or when the
            // application exits, so the tray icon stays until the balloon is gone.
            notifier.BalloonTipClosed += (s, e) => notifier.Dispose();
            notifier.BalloonTipClicked += (s, e) => notifier.Dispose();
            Application.ApplicationExit += (s, e) => notifier.Dispose();
            notifier.ShowBalloonTip(3000);
        }
    }
}
