/*
 * Shows a fixed-size dialog for editing additional VPFR settings: PAC, serial, proxy address with
 * user name and password, connection timeout and default SDC type. The constructor that takes an
 * AdditionalConfigEsirManager first runs the parameterless one, which builds the controls and
 * hooks the proxy check. It then copies the manager's stored settings into the controls. Saving
 * needs a Yes confirmation; the control values then go into a new AdditionalConfigurationEsir,
 * which the manager writes, and the dialog closes only if the manager reports no error. Enter
 * moves focus to the next field, and Escape closes without saving.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Albeno.Pos.Configurator.Configurations;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
	/// <summary>
	/// Summary description for -> Additional -> config.
	/// </summary>
	public class AdditionalConfigEsir : System.Windows.Forms.Form
	{
	    /// <summary>
	    /// Supplies the loaded settings and writes the saved ones. Only the constructor that takes
	    /// it sets this field, and OnReader, OnWriter and GetAdditionalConfigurationEsir all use
	    /// it.
	    /// </summary>
	    private AdditionalConfigEsirManager additionalConfigEsirManager;

		private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox textVpfrPAK;
        private System.Windows.Forms.Label labelVpfrPAK;
        private System.Windows.Forms.Label labelVpfrTimeout;
        private System.Windows.Forms.NumericUpDown numericVpfrTimeout;
        private System.Windows.Forms.TextBox textVpfrSerial;
        private System.Windows.Forms.Label labelVpfrSerial;
        private System.Windows.Forms.TextBox textVpfrProxy;
        private System.Windows.Forms.Label labelVpfrProxy;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.TextBox textVpfrProxyUser;
        private System.Windows.Forms.Label labelVpfrProxyUser;
        private System.Windows.Forms.TextBox textVpfrProxyPassword;
        private System.Windows.Forms.Label labelVpfrProxyPassword;
        private System.Windows.Forms.ComboBox cbSDCTypeDefault;
        private System.Windows.Forms.Label labelSDCTypeDefault;

        #region Constructors

        public AdditionalConfigEsir()
        {
            InitializeComponent();

            // Hooked before the manager constructor calls OnReader, so loading a stored proxy
            // already colors its label.
            textVpfrProxy.TextChanged += new EventHandler(textVpfrProxy_TextChanged);
        }

        // Handles changes in Configurator Text Controls
        private void textVpfrProxy_TextChanged(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            // Green when the text passes the IP-and-port check, otherwise gray, which is the
            // label's designer color.
            labelVpfrProxy.ForeColor = ConfigurationValidator.IsValidIpAndPort(textVpfrProxy.Text) ? Color.Green : Color.Gray;
        }

        public AdditionalConfigEsir(AdditionalConfigEsirManager additionalConfigEsirManager)
            : this()
        {
            this.additionalConfigEsirManager = additionalConfigEsirManager;

            OnReader();
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Albeno.Pos.Configurator.UI.Forms.AdditionalConfigEsir));
            this.textVpfrPAK = new System.Windows.Forms.TextBox();
            this.labelVpfrPAK = new System.Windows.Forms.Label();
            this.labelVpfrTimeout = new System.Windows.Forms.Label();
            this.numericVpfrTimeout = new System.Windows.Forms.NumericUpDown();
            this.textVpfrSerial = new System.Windows.Forms.TextBox();
            this.labelVpfrSerial = new System.Windows.Forms.Label();
            this.textVpfrProxy = new System.Windows.Forms.TextBox();
            this.labelVpfrProxy = new System.Windows.Forms.Label();
            this.buttonApply = new System.Windows.Forms.Button();
            this.textVpfrProxyUser = new System.Windows.Forms.TextBox();
            this.labelVpfrProxyUser = new System.Windows.Forms.Label();
            this.textVpfrProxyPassword = new System.Windows.Forms.TextBox();
            this.labelVpfrProxyPassword = new System.Windows.Forms.Label();
            this.cbSDCTypeDefault = new System.Windows.Forms.ComboBox();
            this.labelSDCTypeDefault = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericVpfrTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // textVpfrPAK
            // 
            this.textVpfrPAK.ForeColor = System.Drawing.Color.Maroon;
            this.textVpfrPAK.Location = new System.Drawing.Point(170, 76);
            this.textVpfrPAK.MaxLength = 50;
            this.textVpfrPAK.Name = "textVpfrPAK";
            this.textVpfrPAK.Size = new System.Drawing.Size(292, 20);
            this.textVpfrPAK.TabIndex = 1;
            // 
            // labelVpfrPAK
            // 
            this.labelVpfrPAK.ForeColor = System.Drawing.Color.Maroon;
            this.labelVpfrPAK.Location = new System.Drawing.Point(117, 76);
            this.labelVpfrPAK.Name = "labelVpfrPAK";
            this.labelVpfrPAK.Size = new System.Drawing.Size(47, 19);
            this.labelVpfrPAK.TabIndex = 59;
            this.labelVpfrPAK.Text = "PAC:";
            this.labelVpfrPAK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelVpfrTimeout
            // 
            this.labelVpfrTimeout.Font = new System.Drawing.Font("Arial", 8.25F);
            this.labelVpfrTimeout.ForeColor = System.Drawing.Color.Maroon;
            this.labelVpfrTimeout.Location = new System.Drawing.Point(47, 40);
            this.labelVpfrTimeout.Name = "labelVpfrTimeout";
            this.labelVpfrTimeout.Size = new System.Drawing.Size(117, 20);
            this.labelVpfrTimeout.TabIndex = 62;
            this.labelVpfrTimeout.Text = "Connection timeout:";
            this.labelVpfrTimeout.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelVpfrTimeout.UseMnemonic = false;
            // 
            // numericVpfrTimeout
            // 
            this.numericVpfrTimeout.ForeColor = System.Drawing.Color.Maroon;
            this.numericVpfrTimeout.Location = new System.Drawing.Point(170, 40);
            this.numericVpfrTimeout.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericVpfrTimeout.Name = "numericVpfrTimeout";
            this.numericVpfrTimeout.Size = new System.Drawing.Size(75, 20);
            this.numericVpfrTimeout.TabIndex = 0;
            // 
            // textVpfrSerial
            // 
            this.textVpfrSerial.ForeColor = System.Drawing.Color.Maroon;
            this.textVpfrSerial.Location = new System.Drawing.Point(170, 114);
            this.textVpfrSerial.MaxLength = 50;
            this.textVpfrSerial.Name = "textVpfrSerial";
            this.textVpfrSerial.Size = new System.Drawing.Size(292, 20);
            this.textVpfrSerial.TabIndex = 2;
            // 
            // labelVpfrSerial
            // 
            this.labelVpfrSerial.ForeColor = System.Drawing.Color.Maroon;
            this.labelVpfrSerial.Location = new System.Drawing.Point(117, 114);
            this.labelVpfrSerial.Name = "labelVpfrSerial";
            this.labelVpfrSerial.Size = new System.Drawing.Size(47, 19);
            this.labelVpfrSerial.TabIndex = 64;
            this.labelVpfrSerial.Text = "Serial:";
            this.labelVpfrSerial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textVpfrProxy
            // 
            this.textVpfrProxy.ForeColor = System.Drawing.Color.Maroon;
            this.textVpfrProxy.Location = new System.Drawing.Point(170, 153);
            this.textVpfrProxy.MaxLength = 50;
            this.textVpfrProxy.Name = "textVpfrProxy";
            this.textVpfrProxy.Size = new System.Drawing.Size(292, 20);
            this.textVpfrProxy.TabIndex = 3;
            // 
            // labelVpfrProxy
            // 
            this.labelVpfrProxy.ForeColor = System.Drawing.Color.Gray;
            this.labelVpfrProxy.Location = new System.Drawing.Point(117, 153);
            this.labelVpfrProxy.Name = "labelVpfrProxy";
            this.labelVpfrProxy.Size = new System.Drawing.Size(47, 19);
            this.labelVpfrProxy.TabIndex = 66;
            this.labelVpfrProxy.Text = "Proxy:";
            this.labelVpfrProxy.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonApply
            // 
            this.buttonApply.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonApply.ForeColor = System.Drawing.Color.Maroon;
            this.buttonApply.Location = new System.Drawing.Point(336, 320);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(126, 24);
            this.buttonApply.TabIndex = 7;
            this.buttonApply.Text = ".save setup.";
            this.buttonApply.UseVisualStyleBackColor = false;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // textVpfrProxyUser
            // 
            this.textVpfrProxyUser.ForeColor = System.Drawing.Color.Maroon;
            this.textVpfrProxyUser.Location = new System.Drawing.Point(220, 189);
            this.textVpfrProxyUser.MaxLength = 50;
            this.textVpfrProxyUser.Name = "textVpfrProxyUser";
            this.textVpfrProxyUser.Size = new System.Drawing.Size(242, 20);
            this.textVpfrProxyUser.TabIndex = 4;
            // 
            // labelVpfrProxyUser
            // 
            this.labelVpfrProxyUser.ForeColor = System.Drawing.Color.DimGray;
            this.labelVpfrProxyUser.Location = new System.Drawing.Point(133, 189);
            this.labelVpfrProxyUser.Name = "labelVpfrProxyUser";
            this.labelVpfrProxyUser.Size = new System.Drawing.Size(81, 19);
            this.labelVpfrProxyUser.TabIndex = 68;
            this.labelVpfrProxyUser.Text = "User name:";
            this.labelVpfrProxyUser.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textVpfrProxyPassword
            // 
            this.textVpfrProxyPassword.ForeColor = System.Drawing.Color.Maroon;
            this.textVpfrProxyPassword.Location = new System.Drawing.Point(220, 226);
            this.textVpfrProxyPassword.MaxLength = 50;
            this.textVpfrProxyPassword.Name = "textVpfrProxyPassword";
            this.textVpfrProxyPassword.Size = new System.Drawing.Size(242, 20);
            this.textVpfrProxyPassword.TabIndex = 5;
            // 
            // labelVpfrProxyPassword
            // 
            this.labelVpfrProxyPassword.ForeColor = System.Drawing.Color.DimGray;
            this.labelVpfrProxyPassword.Location = new System.Drawing.Point(138, 226);
            this.labelVpfrProxyPassword.Name = "labelVpfrProxyPassword";
            this.labelVpfrProxyPassword.Size = new System.Drawing.Size(76, 19);
            this.labelVpfrProxyPassword.TabIndex = 70;
            this.labelVpfrProxyPassword.Text = "Password:";
            this.labelVpfrProxyPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbSDCTypeDefault
            // 
            this.cbSDCTypeDefault.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSDCTypeDefault.FormattingEnabled = true;
            this.cbSDCTypeDefault.Items.AddRange(new object[] {
            "VSDC",
            "SYVEREL"});
            this.cbSDCTypeDefault.Location = new System.Drawing.Point(336, 264);
            this.cbSDCTypeDefault.Name = "cbSDCTypeDefault";
            this.cbSDCTypeDefault.Size = new System.Drawing.Size(126, 21);
            this.cbSDCTypeDefault.TabIndex = 6;
            // 
            // labelSDCTypeDefault
            // 
            this.labelSDCTypeDefault.ForeColor = System.Drawing.Color.Maroon;
            this.labelSDCTypeDefault.Location = new System.Drawing.Point(224, 264);
            this.labelSDCTypeDefault.Name = "labelSDCTypeDefault";
            this.labelSDCTypeDefault.Size = new System.Drawing.Size(94, 19);
            this.labelSDCTypeDefault.TabIndex = 72;
            this.labelSDCTypeDefault.Text = "Default SDCType:";
            this.labelSDCTypeDefault.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AdditionalConfigEsir
            // 
            this.ClientSize = new System.Drawing.Size(517, 371);
            this.Controls.Add(this.labelSDCTypeDefault);
            this.Controls.Add(this.cbSDCTypeDefault);
            this.Controls.Add(this.textVpfrProxyPassword);
            this.Controls.Add(this.labelVpfrProxyPassword);
            this.Controls.Add(this.textVpfrProxyUser);
            this.Controls.Add(this.labelVpfrProxyUser);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.textVpfrProxy);
            this.Controls.Add(this.labelVpfrProxy);
            this.Controls.Add(this.textVpfrSerial);
            this.Controls.Add(this.labelVpfrSerial);
            this.Controls.Add(this.labelVpfrTimeout);
            this.Controls.Add(this.numericVpfrTimeout);
            this.Controls.Add(this.textVpfrPAK);
            this.Controls.Add(this.labelVpfrPAK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "AdditionalConfigEsir";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VPFR - Additional configuration ";
            ((System.ComponentModel.ISupportInitialize)(this.numericVpfrTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void buttonApply_Click(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            // The && short-circuits, so nothing is written unless the user answers Yes. The form
            // closes only when OnWriter returns true.
            if (DialogResult.Yes == MessageBox.Show(this, "Save Setup?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) && OnWriter())
                Close();
        }

        internal AdditionalConfigurationEsir GetAdditionalConfigurationEsir
        {
            // Returns what the manager's OnReader gives, not the values currently shown in the
            // controls.
            get { return additionalConfigEsirManager.OnReader(); }
        }

        // reader
        private void OnReader()
        {
            var additionalConfigurationEsir = additionalConfigEsirManager.GetAdditionalConfigurationEsir;

            textVpfrPAK.Text = additionalConfigurationEsir.Pak;
            textVpfrSerial.Text = additionalConfigurationEsir.Serial;
            textVpfrProxy.Text = additionalConfigurationEsir.Proxy;
            textVpfrProxyUser.Text = additionalConfigurationEsir.ProxyUserName;
            textVpfrProxyPassword.Text = additionalConfigurationEsir.ProxyPassword;
            // The designer limits the timeout box to 0 through 300, so a missing value (-1) shows as 0.
            // Set as Value: Mono's NumericUpDown leaves Value as it was when only Text is set.
            numericVpfrTimeout.Value = Math.Min(Math.Max(additionalConfigurationEsir.VpfrTimeout, numericVpfrTimeout.Minimum), numericVpfrTimeout.Maximum);
            // A null or empty stored type shows as "SYVEREL", the second of the two list entries.
            cbSDCTypeDefault.Text = additionalConfigurationEsir.SdcTypeDefault == null || string.IsNullOrEmpty(additionalConfigurationEsir.SdcTypeDefault) ? "SYVEREL" : additionalConfigurationEsir.SdcTypeDefault;
        }

        private bool OnWriter()
        {
            var additionalConfigurationEsir = new AdditionalConfigurationEsir();

            additionalConfigurationEsir.Pak = textVpfrPAK.Text;
            additionalConfigurationEsir.Serial = textVpfrSerial.Text;
            additionalConfigurationEsir.Proxy = textVpfrProxy.Text;
            additionalConfigurationEsir.ProxyUserName = textVpfrProxyUser.Text;
            additionalConfigurationEsir.ProxyPassword = textVpfrProxyPassword.Text;
            // Value is a decimal. The designer sets no decimal places and a range of 0 through
            // 300, so the cast keeps a whole number in that range.
            additionalConfigurationEsir.VpfrTimeout = (int)numericVpfrTimeout.Value;
            additionalConfigurationEsir.SdcTypeDefault = cbSDCTypeDefault.Text;
       
            // A non-null result means the write failed, and its Message is shown to the user.
            var errors = additionalConfigEsirManager.OnWriter(additionalConfigurationEsir);

            if (errors != null)
            {
                MessageBox.Show(this, errors.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ActiveControl = numericVpfrTimeout;
                numericVpfrTimeout.Focus();
                // Returning false keeps the dialog open so the values can be corrected.
                return false;
            }

            return true;
        }
        #endregion

        #region Event handlers
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter in any of the seven input controls is turned into a Tab, which moves focus
            // along the tab order. The key still goes on to the base handler.
            if (keyData == Keys.Return)
                if (textVpfrPAK.Focused || textVpfrSerial.Focused || textVpfrProxy.Focused || numericVpfrTimeout.Focused || textVpfrProxyUser.Focused || textVpfrProxyPassword.Focused || cbSDCTypeDefault.Focused)
                    SendKeys.Send("{TAB}");
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape with no modifier closes without asking or saving; other keys keep their
            // normal dialog handling.
            if (Control.ModifierKeys == 0 && keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }
        #endregion
    }
}
