using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The form of the additional buttons (AdditionalButtonsController): one row of pushes a group, each labelled with
    /// its string (ButtonInfo.Ptr); a touch closes the form and runs the button's handler on the main window.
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

        public void Initialize(IList<ButtonGroupInfo> groups)
        {
            int columns = 0;
            for (int row = 0; row < groups.Count; row++)
            {
                int column = 0;
                foreach (ButtonInfo info in groups[row].ButtonMap.Values)
                {
                    Push push = new Push();
                    push.Ptr = info.Ptr;
                    push.Bounds = new Rectangle(column * PushWidth, row * PushHeight, PushWidth, PushHeight);
                    push.PushChanged += delegate(object sender, EventArgs e)
                    {
                        if (!push.Pushed)
                            return;
                        push.Pushed = false;
                        Close();
                        info.Handler(sender, e);
                    };
                    info.Push = push;
                    info.Position = new Coordinate(column, row);
                    Controls.Add(push);
                    column++;
                }
                columns = Math.Max(columns, column);
            }
            ClientSize = new Size(columns * PushWidth, groups.Count * PushHeight);
        }
    }
}
