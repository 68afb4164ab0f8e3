/*
 * Asks for a validation code and records whether it was accepted. The creator passes an
 * AuthorizationLoginType. The log in button, or Enter in the code box, picks the matching
 * IAuthorizationLoginManager and checks the text with it. On success the form closes; on failure
 * it shows the manager's Tag, clears the box and stays open. Any close without a successful check,
 * whether through exit, Escape or the window frame, resets the type to None, so Result returns the
 * requested type only after validation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Albeno.Pos.Configuration;
using Albeno.Pos.Configurator.Configurations;

namespace Albeno.Pos.Configurator.UI.Forms
{
    public class AuthorizationLogin : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox textBuffer;
        private System.Windows.Forms.Label labelVpfrTimeout;
        private System.Windows.Forms.Button buttonLogon;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Holds the requested type and is also the outcome read through Result. It is reset to
        /// None on close unless validated is true.
        /// </summary>
        private AuthorizationLoginType type;
        private bool validated;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthorizationLogin));
            this.textBuffer = new System.Windows.Forms.TextBox();
            this.labelVpfrTimeout = new System.Windows.Forms.Label();
            this.buttonLogon = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBuffer
            // 
            this.textBuffer.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.textBuffer.ForeColor = System.Drawing.Color.Maroon;
            this.textBuffer.Location = new System.Drawing.Point(42, 63);
            this.textBuffer.MaxLength = 50;
            this.textBuffer.Name = "textBuffer";
            this.textBuffer.PasswordChar = '*';
            this.textBuffer.Size = new System.Drawing.Size(388, 29);
            this.textBuffer.TabIndex = 0;
            this.textBuffer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelVpfrTimeout
            // 
            this.labelVpfrTimeout.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelVpfrTimeout.ForeColor = System.Drawing.Color.Maroon;
            this.labelVpfrTimeout.Location = new System.Drawing.Point(172, 45);
            this.labelVpfrTimeout.Name = "labelVpfrTimeout";
            this.labelVpfrTimeout.Size = new System.Drawing.Size(117, 15);
            this.labelVpfrTimeout.TabIndex = 63;
            this.labelVpfrTimeout.Text = "Enter validation code";
            this.labelVpfrTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelVpfrTimeout.UseMnemonic = false;
            // 
            // buttonLogon
            // 
            this.buttonLogon.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonLogon.ForeColor = System.Drawing.Color.Maroon;
            this.buttonLogon.Location = new System.Drawing.Point(163, 147);
            this.buttonLogon.Name = "buttonLogon";
            this.buttonLogon.Size = new System.Drawing.Size(126, 24);
            this.buttonLogon.TabIndex = 1;
            this.buttonLogon.Text = "log in";
            this.buttonLogon.UseVisualStyleBackColor = false;
            this.buttonLogon.Click += new System.EventHandler(this.buttonLogon_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCancel.ForeColor = System.Drawing.Color.Maroon;
            this.buttonCancel.Location = new System.Drawing.Point(163, 177);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(126, 24);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "exit";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // AuthorizationLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(472, 222);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonLogon);
            this.Controls.Add(this.labelVpfrTimeout);
            this.Controls.Add(this.textBuffer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthorizationLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Authorization";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        internal AuthorizationLogin()
        {
            InitializeComponent();

            // registrovanje handlera
            textBuffer.KeyDown += new KeyEventHandler(textBuffer_KeyDown);

            FormClosing += new FormClosingEventHandler(Form_FormClosing);
        }

        // ctor
        internal AuthorizationLogin(AuthorizationLoginType type)
            : this()
        {
            // define authorization type
            this.type = type;

            // define caption
            Text += HeaderText();
        }

        /// <summary>
        /// Suffix appended to the caption; only VpfrConfiguration adds text.
        /// </summary>
        string HeaderText()
        {
            switch (type)
            {
                case AuthorizationLoginType.VpfrConfiguration:
                    return " - Vpfr configuration";
                default:
                    return String.Empty;
            }

        }

        // Event handlers
        private void textBuffer_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.DesignMode)
                return;

            // Enter runs the same check as the log in button. That handler ignores its event
            // arguments, so null is passed.
            if (e.KeyCode == Keys.Return)
                buttonLogon_Click(this, null);
        }

        #region FormClosing
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DesignMode)
                return;

            // Runs on every close, so Result is None unless the last check succeeded.
            if (validated == false)
                this.type = AuthorizationLoginType.None;
        }
        #endregion
        
        #region ButtonClickes

        // onLogon
        private void buttonLogon_Click(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            IAuthorizationLoginManager authorizationLoginManager;

            // Any type other than VpfrConfiguration, None included, is checked by
            // AuthorizationLoginNone.
            switch (type)
            {
                case AuthorizationLoginType.VpfrConfiguration:
                    authorizationLoginManager = new AuthorizationLoginVpfr();
                    break;
                default:
                    authorizationLoginManager = new AuthorizationLoginNone();
                    break;
            }

            // The assignment stores the outcome in validated, which Form_FormClosing reads when
            // Close runs below.
            if (!(validated = authorizationLoginManager.Validated(textBuffer.Text)))
            {
                MessageBox.Show("Login failed! " + authorizationLoginManager.Tag);
                textBuffer.Text = String.Empty;
                this.ActiveControl = textBuffer;
                textBuffer.Focus();
                return;
            }

            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            validated = false;
            Close();
        }

        #endregion

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (Control.ModifierKeys == 0 && keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }



        internal AuthorizationLoginType Result
        {
            get { return type; }
        }

    }
}
