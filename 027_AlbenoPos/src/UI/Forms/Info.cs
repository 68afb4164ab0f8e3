/*
 * Shows a borderless, topmost modal dialog with a header, a message and a single OK button, with
 * everything except the button drawn in OnPaint. Callers use a static Show overload, which builds
 * the form, sets its location, and blocks in ShowDialog until the button's Clicked event closes
 * the form. The constructor keeps the header and message for painting and replaces the button's
 * Ptr value with the caller's.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// POS info form.
    /// </summary>
    public class Info : Form
    {
        #region Locals

        /// <summary>
        /// Set once in the constructor and read only by OnPaint to draw the red header band.
        /// </summary>
        private string                  header;
        /// <summary>
        /// Drawn centered, wrapped and cut with an ellipsis in the area between the header band and
        /// the white button box.
        /// </summary>
        private string                  message;

        private Albeno.Pos.UI.Controls.Button buttonOk;

        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructor and destructor

        /// <summary>
        ///  Constructor.
        /// </summary>
        /// <param name="header">Info header.</param>
        /// <param name="message">Info message.</param>
        /// <param name="buttonPtr">Button ptr.</param>
        public Info(string header, string message, int buttonPtr)
        {
            // With user paint, WM_PAINT-only painting and double buffering, OnPaint repaints the
            // whole surface in one buffered pass.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            InitializeComponent();

            this.header     = header;
            this.message    = message;

            // This must run after InitializeComponent, which creates buttonOk and sets its Ptr to
            // 6; this line then replaces that default with the caller's value.
            this.buttonOk.Ptr = buttonPtr; 
        }

        #endregion

        #region Protected

        /// <summary>
        /// Releasess the resources used by form.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The container is created in InitializeComponent and is released only on an explicit
            // dispose.
            if (disposing && null != components)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // Creates form components.
           this.components = new System.ComponentModel.Container();
            //
			// Form
			// 
			this.SuspendLayout();
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(195)), ((System.Byte)(194)), ((System.Byte)(184)));
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(480, 140);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Info";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            
            //
            // Button Ok
            // 
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonOk.Location = new System.Drawing.Point(190, 90);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Ptr = 6;
            this.buttonOk.Size = new System.Drawing.Size(100, 40);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);

            //
            // Adds controls to the form.
            // 
            this.Controls.Add(this.buttonOk);

            // 
            // Ends initialization.
            // 
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// OnPaint.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Clears graphics.
            e.Graphics.Clear(Colors.GrayLight);

            // draws header
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 0,0, this.Width, 22);
            // With no border, Height is the 140-pixel client height. The message rectangle
            // therefore runs from y=23 and is 58 pixels tall, ending at y=81, just above the
            // button box, which starts at 140-58=82.
            e.Graphics.DrawString(this.header, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, this.Width - 2, 20), Graphics.Formats.Center);

            // Writes message.
            e.Graphics.DrawString(this.message, Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 23, this.Width - 2, this.Height - 82), Graphics.Formats.CenterEllipsisWrap);

            //Draw buttonbox
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.White, 0, this.Height - 58, this.Width, 58);

            // Draws frame.
            e.Graphics.DrawRectangle(Albeno.Pos.UI.Graphics.Pens.GrayDark, 0, 0, this.Width - 1, this.Height - 1);

        }
        #endregion

        #region Public

        /// <summary>
        /// Shows info form.
        /// </summary>
        /// <param name="header">Info header.</param>
        /// <param name="message">Info message.</param>
        /// <param name="buttonPtr">Button ptr.</param>
        public static void Show(IWin32Window owner, string header, string message, int buttonPtr)
        {
            // The form is centered on the primary screen. For example, on a 1920x1080 screen it is
            // placed at ((1920-480)/2, (1080-140)/2) = (720, 470).
            Info infoDialog = new Info(header, message, buttonPtr);

            // Centers form.
            infoDialog.Location = new Point((Screen.PrimaryScreen.Bounds.Width - infoDialog.Width) / 2,
                                        (Screen.PrimaryScreen.Bounds.Height - infoDialog.Height) / 2);

            // Shows dialog.
            infoDialog.ShowDialog(owner);
        }

        /// <summary>
        /// This overload uses the caller's point as the location instead of centering. The Manual
        /// start position keeps that location.
        /// </summary>
        public static void Show(IWin32Window owner, string header, string message, int buttonPtr, Point point)
        {
            Info infoDialog = new Info(header, message, buttonPtr);

            // Places form.
            infoDialog.Location = point;
                          
            // Shows dialog.
            infoDialog.ShowDialog(owner);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Ok button click event handling.
        /// </summary>
        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // Closing ends the modal ShowDialog loop, so the calling Show returns.
            Close();
        }

        #endregion
    }
}
