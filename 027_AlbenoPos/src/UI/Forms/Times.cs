using System;
using System.Windows.Forms;
using Albeno.Pos.Devices;


namespace Albeno.Pos.UI.Forms {
	/// <summary>
	/// Pregled dnevnog za jedan dan ili kraj rada sa danima.
	/// </summary>
	internal class Times : Base {
		/// <summary>
		/// Kontrola fiskalnog tabaka.
		/// </summary>
		private readonly IFiscal fiscal;

		// Controls
		private Controls.Button buttonEnd;
		private Controls.Button buttonOk;
		private Controls.Header headerReports;
		private Label labelDate;
		private Controls.Report reportNext;
		private Controls.Report reportBack;

		/// <summary>
		/// Potrebni dizajnerski elementi.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Ispis "Z" izvještaja.
		/// </summary>
		/// <param name="back">Pretraga prema unazad ili unapred.</param>
		/// <returns>Ako je promjena izvršena.</returns>
		private bool Time(bool back) {
			// Da li stvarno hoće ispisati prvi ili zadnji datum?
			if (Permit.Show(this, Strings.List[back ? 216 : 217], Strings.List[218])) {
				// Da li prvi put?
				if (!fiscal.FlagTimeAdjustOne || Permit.Show(this, Strings.List[219], Strings.List[218])) {
					// Da li stvarno hoće ispisati?
					if (!Permit.Show(this, Strings.List[223], Strings.List[218]))
						return false;
					else {
						// Stays null on success; any non-null value, from the device or a caught
						// exception, means failure.
						Errors error = null;
						// The wait window is closed after the try/catch, so it also goes away when
						// the device call throws.
						Wait wait = Wait.Show(Strings.List[221]);

						// Pokušaj pomjeriti datum.
						try { error = fiscal.Time(back); }
						catch (Exception exception) {
							// Exceptions become Errors so the operator sees them through the same
							// message path as device-reported failures.
							error = new Errors(exception.Message);
							Logger.Log.Error("Albeno.Pos.UI.Forms.Times.Time()", exception);
						}
						// Closed before the error message so the message is not hidden behind the
						// wait window.
						wait.Close();

						// Poruka i neuspjeh, ili uspjeh promjene.
						if (error != null) {
							Message.Show(this,
								Strings.List[0], // Desilo se.
								Strings.List[64], // Greška.
								error.Message);
							// Failure keeps the dialog open so the operator can retry or pick the
							// other direction.
							return false;
						} else
							return true;
					}
				}
			}

			// Nema nikakvih promjena.
			return false;
		}

		/// <summary>
		/// Konstruktor podešavanje svih elemenata.
		/// </summary>
		/// <param name="fiscal">Kontrola fiskalnog tabaka.</param>
		/// <param name="date">Datum za pregled.</param>
		public Times(IFiscal fiscal, string date) {
			// Potrebni dizajnerski elementi.
			this.InitializeComponent();

			// Postavi fiskalni tabak.
			this.fiscal = fiscal;

			// Da li se radi o touchscreen-u.
			if (!Touch)
				buttonOk.Visible = buttonEnd.Visible = false;

			// Datum je prosljeđen.
			this.labelDate.Text = date;
		}

		/// <summary>
		/// Potrebni dizajnerski kod.
		/// </summary>
		private void InitializeComponent() {
			this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
			this.buttonOk = new Albeno.Pos.UI.Controls.Button();
			this.headerReports = new Albeno.Pos.UI.Controls.Header();
			this.labelDate = new System.Windows.Forms.Label();
			this.reportNext = new Albeno.Pos.UI.Controls.Report();
			this.reportBack = new Albeno.Pos.UI.Controls.Report();
			this.SuspendLayout();
			// 
			// buttonEnd
			// 
			this.buttonEnd.Location = new System.Drawing.Point(0, 0);
			this.buttonEnd.Name = "buttonEnd";
			this.buttonEnd.Ptr = 36;
			this.buttonEnd.Size = new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex = 9;
			this.buttonEnd.Click += new System.EventHandler(this.buttonEnd_Clicked);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonOk.Location = new System.Drawing.Point(700, 0);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Ptr = 215;
			this.buttonOk.Size = new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex = 8;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Clicked);
			// 
			// headerReports
			// 
			this.headerReports.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.headerReports.Location = new System.Drawing.Point(0, 0);
			this.headerReports.Name = "headerReports";
			this.headerReports.Ptr = 214;
			this.headerReports.Size = new System.Drawing.Size(800, 40);
			this.headerReports.TabIndex = 7;
			// 
			// labelDate
			// 
			this.labelDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.labelDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
			this.labelDate.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelDate.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.labelDate.Location = new System.Drawing.Point(0, 40);
			this.labelDate.Name = "labelDate";
			this.labelDate.Size = new System.Drawing.Size(800, 40);
			this.labelDate.TabIndex = 10;
			this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// reportNext
			// 
			this.reportNext.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.reportNext.Location = new System.Drawing.Point(0, 300);
			this.reportNext.Name = "reportNext";
			this.reportNext.Ptr = 217;
			this.reportNext.Size = new System.Drawing.Size(800, 44);
			this.reportNext.TabIndex = 18;
			this.reportNext.Mastered += new System.EventHandler(this.reportNext_Mastered);
			// 
			// reportBack
			// 
			this.reportBack.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.reportBack.Location = new System.Drawing.Point(0, 256);
			this.reportBack.Master = true;
			this.reportBack.Name = "reportBack";
			this.reportBack.Ptr = 216;
			this.reportBack.Size = new System.Drawing.Size(800, 44);
			this.reportBack.TabIndex = 17;
			this.reportBack.Mastered += new System.EventHandler(this.reportBack_Mastered);
			// 
			// Times
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.reportNext);
			this.Controls.Add(this.reportBack);
			this.Controls.Add(this.labelDate);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.headerReports);
			this.Name = "Times";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Zatvaranje dijaloga.
		/// </summary>
		/// <param name="sender">Objekat koji je okinuo događaj.</param>
		/// <param name="e">Argumenti događaja.</param>
		private void buttonEnd_Clicked(object sender, EventArgs e) {
			// Zatvori formu.
			this.Close();
		}

		/// <summary>
		/// Ispis jednog "Z" izvještaja.
		/// </summary>
		/// <param name="sender">Objekat koji je okinuo događaj.</param>
		/// <param name="e">Argumenti događaja.</param>
		private void buttonOk_Clicked(object sender, EventArgs e) {
			// Ptr is 0 for backward and 1 for forward, set by the Mastered handlers; any other
			// value does nothing.
			switch(this.Ptr) {
				case 0: // Unazad.
					// The dialog closes only when the date change succeeded.
					if(this.Time(true))
						this.Close();
					break;
				case 1: // Unaprijed.
					if(this.Time(false))
						this.Close();
					break;
			}
		}

		/// <summary>
		/// Zaključavanje prvog izbora.
		/// </summary>
		/// <param name="sender">Objekat koji je okinuo događaj.</param>
		/// <param name="e">Argumenti događaja.</param>
		private void reportBack_Mastered(object sender, EventArgs e) {
			// The two reports act as a radio pair: selecting one clears the other.
			this.Ptr = 0;
			this.reportNext.Master = false;
		}

		/// <summary>
		/// Zaključavanje drugog izbora.
		/// </summary>
		/// <param name="sender">Objekat koji je okinuo događaj.</param>
		/// <param name="e">Argumenti događaja.</param>
		private void reportNext_Mastered(object sender, EventArgs e) {
			this.Ptr = 1;
			this.reportBack.Master = false;
		}

		/// <summary>
		/// Korišten resurs.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Podešavanje stavki.
			if(disposing)
				if(this.components != null)
					this.components.Dispose();

			// Bazno čišćenje.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Obrada ulazne strelice za odabir.
		/// </summary>
		/// <param name="keys">Strelica.</param>
		/// <returns>Uvijek true.</returns>
		protected override bool OnArrow(Keys keys) {
			switch(keys) {
				case Keys.Down: // Prema dole.
					// Down moves only from the backward entry to the forward one; Up does the
					// reverse, so arrows never wrap.
					if(this.Ptr == 0) // Zadnji datum.
						this.reportNext.Master = true;
					break;
				case Keys.Up: // Prema gore.
					if(this.Ptr == 1) // Prvi datum.
						this.reportBack.Master = true;
					break;
			}

			// Obrada je extra.
			return true;
		}

		/// <summary>
		/// Ispis "Z" izvještaja.
		/// </summary>
		/// <returns>Uvijek true.</returns>
		protected override bool OnEnter() {
			// Klik na dugme za obradu.
			if (this.buttonOk.Enabled) 
				this.buttonOk_Clicked(null, null);

			// Obrada je extra.
			return true;
		}

		/// <summary>
		/// Zatvaranje dijaloga.
		/// </summary>
		/// <returns>Uvijek true.</returns>
		protected override bool OnEscape() {
			// Klik na dugme za obradu.
			if(this.buttonEnd.Enabled)
				this.buttonEnd_Clicked(null, null);

			// Obrada je extra.
			return true;
		}
	}
}
