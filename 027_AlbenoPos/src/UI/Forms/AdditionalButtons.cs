using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The form of the additional buttons (AdditionalButtonsController): the pushes of a group in rows of their own, each
    /// labelled with its string (ButtonInfo.Ptr); a touch closes the form and runs the button's handler on the main window.
    /// </summary>
    internal class AdditionalButtons : Base
    {
        private const int PushWidth = 120;
        private const int PushHeight = 60;

        public AdditionalButtons()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        private IList<ButtonGroupInfo> groups;
        private bool waiting;
        private Push current;

        /// <summary>
        /// A push a button, of the push's size; OnShown places the ones shown.
        /// </summary>
        public void Initialize(IList<ButtonGroupInfo> groups)
        {
            this.groups = groups;
            foreach (ButtonGroupInfo group in groups)
            {
                foreach (ButtonInfo info in group.ButtonMap.Values)
                {
                    Push push = new Push();
                    push.Ptr = info.Ptr;
                    push.Size = new Size(PushWidth, PushHeight);
                    push.PushChanged += delegate(object sender, EventArgs e)
                    {
                        // Only a touch on the form shown runs a handler, once: the main window pushes the button of a mode
                        // that is on (embassy, cash account) to show it, and a touch on it then turns the mode off.
                        if (!waiting)
                            return;
                        waiting = false;
                        push.Pushed = false;
                        Close();
                        info.Handler(sender, e);
                    };
                    info.Push = push;
                    Controls.Add(push);
                }
            }
        }

        /// <summary>
        /// Once shown (the main window has set which buttons show), the buttons shown take the places: as many in a row as
        /// the main window is wide, each group from a new row; the form then sits in the main window's bottom right corner.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // The pushes' size as the form's scaling left it.
            Size cell = groups.Count > 0 && groups[0].ButtonMap.Count > 0 ? groups[0].ButtonMap.Values.First().Push.Size : new Size(PushWidth, PushHeight);
            int perRow = Math.Max(1, (Owner == null ? Screen.PrimaryScreen.Bounds.Width : Owner.Width) / cell.Width), row = 0, columns = 0;
            foreach (ButtonGroupInfo group in groups)
            {
                int column = 0;
                foreach (ButtonInfo info in group.ButtonMap.Values)
                {
                    if (!info.Push.Visible)
                        continue;
                    if (column == perRow)
                    {
                        row++;
                        column = 0;
                    }
                    info.Push.Location = new Point(column * cell.Width, row * cell.Height);
                    info.Position = new Coordinate(column, row);
                    columns = Math.Max(columns, ++column);
                }
                row += column > 0 ? 1 : 0;
            }
            ClientSize = new Size(columns * cell.Width, row * cell.Height);
            if (Owner != null)
                Location = new Point(Owner.Right - Width, Owner.Bottom - Height);
            base.OnShown(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            waiting = Visible;
            if (current != null)
            {
                current.BackColor = Colors.KhakiLight;
                current = null;
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// On the keyboard, as the dialogs' lists take it: the arrows step through the buttons that take a touch (the
        /// current one lit), Enter touches it and Escape closes the form.
        /// </summary>
        protected override bool OnArrow(Keys keys)
        {
            List<Push> shown = groups.SelectMany(group => group.ButtonMap.Values).Select(info => info.Push).Where(push => push.Visible && push.Enabled).ToList();
            if (shown.Count > 0)
            {
                int at = shown.IndexOf(current);
                at = keys == Keys.Up || keys == Keys.Left ? (at < 1 ? shown.Count : at) - 1 : (at + 1) % shown.Count;
                if (current != null)
                    current.BackColor = Colors.KhakiLight;
                current = shown[at];
                current.BackColor = Colors.OrangeLight;
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (current != null)
                current.Pushed = true;
            return true;
        }

        protected override bool OnEscape()
        {
            Close();
            return true;
        }
    }
}
