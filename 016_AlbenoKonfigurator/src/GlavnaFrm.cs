/*
 * Edits the appSettings section of XML .config files in a Windows Forms window. A file is picked
 * from a menu built on the Open button (every *.exe.config in the working directory, plus a file
 * dialog), loaded into xmlConfig, and its add keys fill the list box. Choosing a key shows its
 * value and the element's text as a description, and leaving the value box writes the text back
 * into the in-memory document. F8 saves xmlConfig to fileNameWithPath, F5 saves it under a new
 * name, and F3 writes a default config file into the working directory without loading it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using Albeno.Windows.Controls.HubieDialogs;
using Albeno.Systems.Configurations;
using Albeno.Systems.DAL;

namespace Albeno.Konfigurator
{
	public class GlavnaFrm : System.Windows.Forms.Form
	{
		/// <summary>
		/// A relative name, so both the existence check and the save in KreirajNoviHubieKonfigFajl
		/// resolve it against the current working directory.
		/// </summary>
		private const string APP_CONFIG_FILE_NAME = "Hubie.exe.config";

		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel status;
		private System.Windows.Forms.StatusBarPanel sbHelp;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnOtvori;
		private System.Windows.Forms.Button btnDodaj;
		private System.Windows.Forms.ListBox spisakKljuceva;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlVrednosti;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbVrednost;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lblTekstOpis;
		private System.Windows.Forms.Label lblOpis;
		private System.Windows.Forms.Panel pnlSqlServer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox spisakServera;
		private System.Windows.Forms.Panel pnlNoviKljuc;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tbNazivKljuca;
		private System.Windows.Forms.TextBox tbVrednostKljuca;
		private System.Windows.Forms.TextBox tbNapomena;
		private System.Windows.Forms.Button btnOsveziListuServera;
		private System.Windows.Forms.Button btnKreirajNoviKonfigFajl;
		private System.Windows.Forms.Button btnSnimiKao;
		private System.Windows.Forms.Button btnSnimi;
		private System.Windows.Forms.Button btnKraj;
		private System.Windows.Forms.ContextMenu contextMenu1;

		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Shared document that every read, edit and save works on; until a file is loaded it has
		/// no child nodes, which the save and add guards test for.
		/// </summary>
		XmlDocument xmlConfig = new XmlDocument();
		/// <summary>
		/// Path that F8 saves to; it stays empty until a load succeeds, and Save As does not change
		/// it.
		/// </summary>
		string fileNameWithPath=string.Empty;

		public GlavnaFrm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases the designer components; a finalizer call goes
			// straight to the base.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlavnaFrm));
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.status = new System.Windows.Forms.StatusBarPanel();
			this.sbHelp = new System.Windows.Forms.StatusBarPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnKraj = new System.Windows.Forms.Button();
			this.btnSnimi = new System.Windows.Forms.Button();
			this.btnSnimiKao = new System.Windows.Forms.Button();
			this.btnKreirajNoviKonfigFajl = new System.Windows.Forms.Button();
			this.btnOtvori = new System.Windows.Forms.Button();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.btnDodaj = new System.Windows.Forms.Button();
			this.spisakKljuceva = new System.Windows.Forms.ListBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlVrednosti = new System.Windows.Forms.Panel();
			this.pnlNoviKljuc = new System.Windows.Forms.Panel();
			this.tbNazivKljuca = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbVrednostKljuca = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.tbNapomena = new System.Windows.Forms.TextBox();
			this.pnlSqlServer = new System.Windows.Forms.Panel();
			this.btnOsveziListuServera = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.spisakServera = new System.Windows.Forms.ComboBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblOpis = new System.Windows.Forms.Label();
			this.lblTekstOpis = new System.Windows.Forms.Label();
			this.tbVrednost = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.status)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbHelp)).BeginInit();
			this.panel1.SuspendLayout();
			this.pnlVrednosti.SuspendLayout();
			this.pnlNoviKljuc.SuspendLayout();
			this.pnlSqlServer.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 447);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.status,
																						  this.sbHelp});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(802, 22);
			this.statusBar1.TabIndex = 0;
			this.statusBar1.Text = "statusBar1";
			// 
			// status
			// 
			this.status.Name = "status";
			this.status.Text = "Status";
			// 
			// sbHelp
			// 
			this.sbHelp.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbHelp.Name = "sbHelp";
			this.sbHelp.Width = 686;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnKraj);
			this.panel1.Controls.Add(this.btnSnimi);
			this.panel1.Controls.Add(this.btnSnimiKao);
			this.panel1.Controls.Add(this.btnKreirajNoviKonfigFajl);
			this.panel1.Controls.Add(this.btnOtvori);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(802, 32);
			this.panel1.TabIndex = 1;
			// 
			// btnKraj
			// 
			this.btnKraj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnKraj.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnKraj.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnKraj.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnKraj.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnKraj.Location = new System.Drawing.Point(536, 0);
			this.btnKraj.Name = "btnKraj";
			this.btnKraj.Size = new System.Drawing.Size(96, 32);
			this.btnKraj.TabIndex = 9;
			this.btnKraj.Text = "F9 - &Kraj";
			this.btnKraj.UseVisualStyleBackColor = false;
			this.btnKraj.Click += new System.EventHandler(this.btnKraj_Click);
			// 
			// btnSnimi
			// 
			this.btnSnimi.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnSnimi.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnSnimi.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSnimi.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnSnimi.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnSnimi.Location = new System.Drawing.Point(440, 0);
			this.btnSnimi.Name = "btnSnimi";
			this.btnSnimi.Size = new System.Drawing.Size(96, 32);
			this.btnSnimi.TabIndex = 8;
			this.btnSnimi.Text = "F8 - &Snimi";
			this.btnSnimi.UseVisualStyleBackColor = false;
			this.btnSnimi.Click += new System.EventHandler(this.btnSnimi_Click);
			// 
			// btnSnimiKao
			// 
			this.btnSnimiKao.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnSnimiKao.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnSnimiKao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSnimiKao.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnSnimiKao.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnSnimiKao.Location = new System.Drawing.Point(312, 0);
			this.btnSnimiKao.Name = "btnSnimiKao";
			this.btnSnimiKao.Size = new System.Drawing.Size(128, 32);
			this.btnSnimiKao.TabIndex = 7;
			this.btnSnimiKao.Text = "F5 - Sni&mi kao...";
			this.btnSnimiKao.UseVisualStyleBackColor = false;
			this.btnSnimiKao.Click += new System.EventHandler(this.btnSnimiKao_Click);
			// 
			// btnKreirajNoviKonfigFajl
			// 
			this.btnKreirajNoviKonfigFajl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnKreirajNoviKonfigFajl.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnKreirajNoviKonfigFajl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnKreirajNoviKonfigFajl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnKreirajNoviKonfigFajl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnKreirajNoviKonfigFajl.Location = new System.Drawing.Point(112, 0);
			this.btnKreirajNoviKonfigFajl.Name = "btnKreirajNoviKonfigFajl";
			this.btnKreirajNoviKonfigFajl.Size = new System.Drawing.Size(200, 32);
			this.btnKreirajNoviKonfigFajl.TabIndex = 5;
			this.btnKreirajNoviKonfigFajl.Text = "F3 - K&reiraj novi config. fajl";
			this.btnKreirajNoviKonfigFajl.UseVisualStyleBackColor = false;
			this.btnKreirajNoviKonfigFajl.Click += new System.EventHandler(this.btnKreirajNoviKonfigFajl_Click);
			// 
			// btnOtvori
			// 
			this.btnOtvori.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnOtvori.ContextMenu = this.contextMenu1;
			this.btnOtvori.Dock = System.Windows.Forms.DockStyle.Left;
			this.btnOtvori.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOtvori.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnOtvori.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnOtvori.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOtvori.Location = new System.Drawing.Point(0, 0);
			this.btnOtvori.Name = "btnOtvori";
			this.btnOtvori.Size = new System.Drawing.Size(112, 32);
			this.btnOtvori.TabIndex = 0;
			this.btnOtvori.Text = "F2 - Otvori fajl";
			this.btnOtvori.UseVisualStyleBackColor = false;
			this.btnOtvori.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnOtvori_MouseDown);
			// 
			// btnDodaj
			// 
			this.btnDodaj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnDodaj.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDodaj.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnDodaj.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnDodaj.Location = new System.Drawing.Point(328, 31);
			this.btnDodaj.Name = "btnDodaj";
			this.btnDodaj.Size = new System.Drawing.Size(120, 24);
			this.btnDodaj.TabIndex = 1;
			this.btnDodaj.Text = "F3 - &Dodaj ključ";
			this.btnDodaj.UseVisualStyleBackColor = false;
			this.btnDodaj.Click += new System.EventHandler(this.btnDodaj_Click);
			// 
			// spisakKljuceva
			// 
			this.spisakKljuceva.BackColor = System.Drawing.Color.Beige;
			this.spisakKljuceva.Dock = System.Windows.Forms.DockStyle.Left;
			this.spisakKljuceva.ItemHeight = 14;
			this.spisakKljuceva.Location = new System.Drawing.Point(0, 32);
			this.spisakKljuceva.Name = "spisakKljuceva";
			this.spisakKljuceva.Size = new System.Drawing.Size(224, 410);
			this.spisakKljuceva.TabIndex = 2;
			this.spisakKljuceva.SelectedIndexChanged += new System.EventHandler(this.spisakKljuceva_SelectedIndexChanged);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(224, 32);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 415);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// pnlVrednosti
			// 
			this.pnlVrednosti.Controls.Add(this.pnlNoviKljuc);
			this.pnlVrednosti.Controls.Add(this.pnlSqlServer);
			this.pnlVrednosti.Controls.Add(this.panel2);
			this.pnlVrednosti.Controls.Add(this.tbVrednost);
			this.pnlVrednosti.Controls.Add(this.label2);
			this.pnlVrednosti.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlVrednosti.Location = new System.Drawing.Point(227, 32);
			this.pnlVrednosti.Name = "pnlVrednosti";
			this.pnlVrednosti.Size = new System.Drawing.Size(575, 415);
			this.pnlVrednosti.TabIndex = 4;
			// 
			// pnlNoviKljuc
			// 
			this.pnlNoviKljuc.Controls.Add(this.tbNazivKljuca);
			this.pnlNoviKljuc.Controls.Add(this.label3);
			this.pnlNoviKljuc.Controls.Add(this.btnDodaj);
			this.pnlNoviKljuc.Controls.Add(this.tbVrednostKljuca);
			this.pnlNoviKljuc.Controls.Add(this.label4);
			this.pnlNoviKljuc.Controls.Add(this.label5);
			this.pnlNoviKljuc.Controls.Add(this.tbNapomena);
			this.pnlNoviKljuc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlNoviKljuc.Location = new System.Drawing.Point(0, 160);
			this.pnlNoviKljuc.Name = "pnlNoviKljuc";
			this.pnlNoviKljuc.Size = new System.Drawing.Size(575, 151);
			this.pnlNoviKljuc.TabIndex = 10;
			// 
			// tbNazivKljuca
			// 
			this.tbNazivKljuca.BackColor = System.Drawing.Color.Beige;
			this.tbNazivKljuca.Location = new System.Drawing.Point(8, 32);
			this.tbNazivKljuca.Name = "tbNazivKljuca";
			this.tbNazivKljuca.Size = new System.Drawing.Size(144, 22);
			this.tbNazivKljuca.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label3.ForeColor = System.Drawing.Color.SteelBlue;
			this.label3.Location = new System.Drawing.Point(8, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 16);
			this.label3.TabIndex = 0;
			this.label3.Text = "Naziv ključa";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbVrednostKljuca
			// 
			this.tbVrednostKljuca.BackColor = System.Drawing.Color.Beige;
			this.tbVrednostKljuca.Location = new System.Drawing.Point(168, 32);
			this.tbVrednostKljuca.Name = "tbVrednostKljuca";
			this.tbVrednostKljuca.Size = new System.Drawing.Size(144, 22);
			this.tbVrednostKljuca.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label4.ForeColor = System.Drawing.Color.SteelBlue;
			this.label4.Location = new System.Drawing.Point(168, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 16);
			this.label4.TabIndex = 0;
			this.label4.Text = "Vrednost ključa";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label5.ForeColor = System.Drawing.Color.SteelBlue;
			this.label5.Location = new System.Drawing.Point(8, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 16);
			this.label5.TabIndex = 0;
			this.label5.Text = "Opis ključa";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbNapomena
			// 
			this.tbNapomena.BackColor = System.Drawing.Color.Beige;
			this.tbNapomena.Location = new System.Drawing.Point(8, 80);
			this.tbNapomena.Multiline = true;
			this.tbNapomena.Name = "tbNapomena";
			this.tbNapomena.Size = new System.Drawing.Size(296, 40);
			this.tbNapomena.TabIndex = 2;
			// 
			// pnlSqlServer
			// 
			this.pnlSqlServer.Controls.Add(this.btnOsveziListuServera);
			this.pnlSqlServer.Controls.Add(this.label1);
			this.pnlSqlServer.Controls.Add(this.spisakServera);
			this.pnlSqlServer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlSqlServer.Location = new System.Drawing.Point(0, 80);
			this.pnlSqlServer.Name = "pnlSqlServer";
			this.pnlSqlServer.Size = new System.Drawing.Size(575, 80);
			this.pnlSqlServer.TabIndex = 9;
			this.pnlSqlServer.Visible = false;
			// 
			// btnOsveziListuServera
			// 
			this.btnOsveziListuServera.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(150)), ((System.Byte)(40)), ((System.Byte)(40)));
			this.btnOsveziListuServera.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOsveziListuServera.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.btnOsveziListuServera.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(253)), ((System.Byte)(252)), ((System.Byte)(250)));
			this.btnOsveziListuServera.Location = new System.Drawing.Point(272, 32);
			this.btnOsveziListuServera.Name = "btnOsveziListuServera";
			this.btnOsveziListuServera.Size = new System.Drawing.Size(144, 23);
			this.btnOsveziListuServera.TabIndex = 8;
			this.btnOsveziListuServera.Text = "Osveži listu servera";
			this.btnOsveziListuServera.UseVisualStyleBackColor = false;
			this.btnOsveziListuServera.Click += new System.EventHandler(this.btnOsveziListuServera_Click);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label1.ForeColor = System.Drawing.Color.SteelBlue;
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 7;
			this.label1.Text = "Spisak SQL Servera";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// spisakServera
			// 
			this.spisakServera.BackColor = System.Drawing.Color.Beige;
			this.spisakServera.Location = new System.Drawing.Point(8, 32);
			this.spisakServera.Name = "spisakServera";
			this.spisakServera.Size = new System.Drawing.Size(240, 22);
			this.spisakServera.TabIndex = 6;
			this.spisakServera.SelectionChangeCommitted += new System.EventHandler(this.spisakServera_SelectionChangeCommitted);
			this.spisakServera.TextChanged += new System.EventHandler(this.spisakServera_TextChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblOpis);
			this.panel2.Controls.Add(this.lblTekstOpis);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 311);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(575, 104);
			this.panel2.TabIndex = 5;
			// 
			// lblOpis
			// 
			this.lblOpis.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblOpis.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblOpis.Location = new System.Drawing.Point(0, 24);
			this.lblOpis.Name = "lblOpis";
			this.lblOpis.Size = new System.Drawing.Size(575, 80);
			this.lblOpis.TabIndex = 3;
			// 
			// lblTekstOpis
			// 
			this.lblTekstOpis.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTekstOpis.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblTekstOpis.ForeColor = System.Drawing.Color.SteelBlue;
			this.lblTekstOpis.Location = new System.Drawing.Point(0, 0);
			this.lblTekstOpis.Name = "lblTekstOpis";
			this.lblTekstOpis.Size = new System.Drawing.Size(575, 24);
			this.lblTekstOpis.TabIndex = 0;
			this.lblTekstOpis.Text = "Opis svrhe ključa";
			this.lblTekstOpis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbVrednost
			// 
			this.tbVrednost.BackColor = System.Drawing.Color.Beige;
			this.tbVrednost.Dock = System.Windows.Forms.DockStyle.Top;
			this.tbVrednost.Location = new System.Drawing.Point(0, 24);
			this.tbVrednost.Multiline = true;
			this.tbVrednost.Name = "tbVrednost";
			this.tbVrednost.Size = new System.Drawing.Size(575, 56);
			this.tbVrednost.TabIndex = 4;
			this.tbVrednost.Leave += new System.EventHandler(this.tbVrednost_Leave);
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Top;
			this.label2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.label2.ForeColor = System.Drawing.Color.SteelBlue;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(575, 24);
			this.label2.TabIndex = 3;
			this.label2.Text = "Vrednost";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// GlavnaFrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(184)), ((System.Byte)(181)), ((System.Byte)(189)));
			this.ClientSize = new System.Drawing.Size(802, 469);
			this.Controls.Add(this.pnlVrednosti);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.spisakKljuceva);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "GlavnaFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Albeno konfigurator";
			((System.ComponentModel.ISupportInitialize)(this.status)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbHelp)).EndInit();
			this.panel1.ResumeLayout(false);
			this.pnlVrednosti.ResumeLayout(false);
			this.pnlVrednosti.PerformLayout();
			this.pnlNoviKljuc.ResumeLayout(false);
			this.pnlNoviKljuc.PerformLayout();
			this.pnlSqlServer.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
		#region ====== Operational methods =====

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// STAThread on Main lets the forms and the open and save file dialogs run on a
			// single-threaded apartment.
			Application.Run(new GlavnaFrm());
		}



		/// <summary>
		/// Loads straight into the shared xmlConfig and sets the path before Load runs, so a failed
		/// load leaves the path pointing at the file that failed.
		/// </summary>
		private void OtvoriFajl(string fileName)
		{
			try
			{
				fileNameWithPath = fileName;
				tbNazivKljuca.Text=string.Empty;
				tbVrednostKljuca.Text=string.Empty;
				tbNapomena.Text=string.Empty;
				// Keeping whitespace makes a saved file keep its original layout, and a null
				// resolver keeps Load from fetching external resources.
				xmlConfig.PreserveWhitespace=true;
				xmlConfig.XmlResolver=null;
				xmlConfig.Load(fileNameWithPath);

				sbHelp.Text = fileNameWithPath;
				UcitajXMLConfiguraciju(xmlConfig);
				if (spisakKljuceva.Items.Count>0)
					spisakKljuceva.SelectedIndex=0;
			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Greška u učitavanju konfiguracionog fajla",ex));
			}
		
		}
			
		private void UcitajXMLConfiguraciju(XmlDocument configFile)
		{
			spisakKljuceva.Items.Clear();
			// Throws if the document has no configuration or appSettings element, or if an add
			// element has no key attribute; callers report that as a load error.
			foreach(XmlNode node in configFile["configuration"]["appSettings"])
				if ( node.Name == "add" )
				{
					// UserID and Password are left out of the list, so they cannot be selected or
					// edited here, though they stay in the document and are saved unchanged.
					if (node.Attributes["key"].Value.Equals("UserID"))
						continue;
					if (node.Attributes["key"].Value.Equals("Password"))
						continue;
					spisakKljuceva.Items.Add( node.Attributes["key"].Value);
				}
		}


		private void OtvoriFajl()
		{
			string putanja = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			// Shows only .config files; the chosen file goes through UcitajXMLFajl, and any
			// failure is shown in an error dialog.
			openFileDialog1.InitialDirectory = Application.ExecutablePath ;
			openFileDialog1.Filter = "konfiguracioni fajlovi (*.config)|*.config";
			openFileDialog1.FilterIndex = 0 ;
			openFileDialog1.RestoreDirectory = true ;

			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				try
				{
					UcitajXMLFajl(openFileDialog1.FileName);
				}
				catch (Exception ex)
				{
					PorukaDlg.PrikaziGresku(new Exception("Greška u učitavanju konfiguracionog fajla",ex));
				}
			}
		}

		private void UcitajXMLFajl(string nazivFajla)
		{
			try
			{
				tbNazivKljuca.Text=string.Empty;
				tbVrednostKljuca.Text=string.Empty;
				tbNapomena.Text=string.Empty;
				// Loads into a new document and swaps it into xmlConfig only after the key list is
				// built, so a bad file leaves the previous document and path in place.
				XmlDocument noviDoc = new XmlDocument();
				noviDoc.PreserveWhitespace=true;
				noviDoc.XmlResolver=null;
				noviDoc.Load(nazivFajla);
				UcitajXMLConfiguraciju(noviDoc);
				xmlConfig = noviDoc;
				fileNameWithPath = nazivFajla;
				sbHelp.Text = nazivFajla;
				// Selecting the first key raises SelectedIndexChanged, which fills the value box
				// and the description.
				if (spisakKljuceva.Items.Count>0)
					spisakKljuceva.SelectedIndex=0;
				
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
			

		private void SnimiFajl()
		{
			try
			{
				// Moving focus off the value box raises its Leave handler, which writes the
				// pending text into the document before it is saved.
				btnSnimi.Focus();
				
				if (xmlConfig==null || xmlConfig.ChildNodes.Count==0)
				{
					PorukaDlg.PrikaziGresku("Nema učitanih podataka za snimanje");
					return;
				}

				
				// Overwrites the file with the whole in-memory document, including keys added with
				// DodajKljuc and values committed on Leave.
				xmlConfig.Save(fileNameWithPath);
				
				PorukaDlg.PrikaziPorukuOK("Fajl "+fileNameWithPath + " uspešno snimljen");
			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Greška u snimanju fajla",ex));
			}

		}

		
		/// <summary>
		/// Only the first add element whose key matches exactly (case-sensitive) is changed; a
		/// missing value attribute makes GetNamedItem return null, and the exception is shown in a
		/// dialog.
		/// </summary>
		private void SetVrednost(string nazivKljuca,string vrednost)
		{
			try
			{
				foreach(XmlNode node in xmlConfig["configuration"]["appSettings"])
					if (node.Name == "add")
					{
						if (node.Attributes.GetNamedItem("key").Value == nazivKljuca)
						{
							node.Attributes.GetNamedItem("value").Value = vrednost;
							break;
						}
					}
			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Greška pri postavljanju nove vrednosti",ex));
			}
		}

		/// <summary>
		/// Also fills lblOpis with the element's inner text, which DodajKljuc uses to store the
		/// key's description; when no key matches, the label keeps its previous text and an empty
		/// string is returned.
		/// </summary>
		private string GetVrednost(string nazivKljuca)
		{
			foreach(XmlNode node in xmlConfig["configuration"]["appSettings"])
				if (node.Name == "add")
				{
					if (node.Attributes.GetNamedItem("key").Value == nazivKljuca)
					{
						lblOpis.Text=node.InnerText;
						return node.Attributes.GetNamedItem("value").Value;
					}
				}
			return string.Empty;
		}

		#endregion

		#region ===== Form events =====

		private void spisakKljuceva_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (spisakKljuceva.SelectedIndex != -1)
			{
				string nazivKljuca = spisakKljuceva.SelectedItem.ToString();
				tbVrednost.Text = GetVrednost(spisakKljuceva.SelectedItem.ToString());
				
				// The SQL server panel is shown only for the DBConnStr key; any other key hides
				// it.
				if (nazivKljuca=="DBConnStr")
				{
					pnlSqlServer.Visible=true;
				}
				else if (pnlSqlServer.Visible)
					pnlSqlServer.Visible=false;
				
				tbVrednost.Text = GetVrednost(spisakKljuceva.SelectedItem.ToString());
			}
		}

		private void spisakServera_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			if (spisakServera.SelectedIndex!=-1)
			{
				// AppSettingsHelper builds the new connection string from the chosen server name
				// and the current value text; the result goes to the box and straight into the
				// document.
				string novaVrednost = AppSettingsHelper.FormirajKonekcioniStringZaServer(spisakServera.SelectedItem.ToString(),tbVrednost.Text);
				tbVrednost.Text=novaVrednost;
				SetVrednost(spisakKljuceva.SelectedItem.ToString(),tbVrednost.Text);
			}
		}

		private void tbVrednost_Leave(object sender, System.EventArgs e)
		{
			// Edits in the value box reach xmlConfig only here, when focus leaves the box with a
			// key selected.
			if (spisakKljuceva.SelectedIndex != -1)
			{
				string nazivKljuca = spisakKljuceva.SelectedItem.ToString();
				SetVrednost(nazivKljuca,tbVrednost.Text);
			}
		}


		

		private void btnDodaj_Click(object sender, System.EventArgs e)
		{
			DodajKljuc();	
		}


		private void DodajKljuc()
		{
			try
			{
				// Checks run in order: key name, key value, then a loaded document; the first one
				// that fails shows its message and nothing is added.
				if (tbNazivKljuca.Text.Length==0)
				{
					PorukaDlg.PrikaziGresku("Naziv ključa nije unet");
					return;
				}
				if (tbVrednostKljuca.Text.Length==0)
				{
					PorukaDlg.PrikaziGresku("Vrednost za ključ nije uneta");
					return;
				}
				if (xmlConfig==null || xmlConfig.ChildNodes.Count == 0)
				{
					PorukaDlg.PrikaziGresku("Fajl nije učitan kome bih se dodao novi ključ");
					return;
				}

				// The new element goes at the end of appSettings, with the description as its
				// text. The list box is not refreshed here, so the key appears only after the file
				// is reloaded.
				XmlElement node = xmlConfig.CreateElement("add");
				node.SetAttribute("key",tbNazivKljuca.Text);
				node.SetAttribute("value",tbVrednostKljuca.Text);
				node.InnerText = tbNapomena.Text;
				xmlConfig["configuration"]["appSettings"].AppendChild(node);
				tbVrednostKljuca.Text=string.Empty;
				// Only the name and value boxes are cleared; the description text stays for the
				// next key.
				tbNazivKljuca.Text=string.Empty;

			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Greška pri kreiranju ključa", ex));
			}
			
		}

		private void btnKraj_Click(object sender, System.EventArgs e)
		{
			KrajRada();
		}

		private void btnSnimiKao_Click(object sender, System.EventArgs e)
		{
			SnimiKao();
		}

		private void SnimiKao()
		{
			if (fileNameWithPath == string.Empty)
			{
				PorukaDlg.PrikaziInfoPoruku("Nema podataka za snimanje");
				return;
			}
			if (xmlConfig==null || xmlConfig.ChildNodes.Count==0)
			{
				PorukaDlg.PrikaziInfoPoruku("Nema podataka za snimanje");
				return;
			}
			// Answering No to the overwrite question ends Save As before the save dialog opens.
			if (PorukaDlg.PrikaziDialogPitanjeDaNe("Dali ste sigurni da želite da prepišete postojeći fajl:\n"+fileNameWithPath)==DialogResult.No)
			{	
				return;
			}			
			if (xmlConfig==null || xmlConfig.ChildNodes.Count==0)
			{
				PorukaDlg.PrikaziGresku("Nema podataka za snimanje");
				return;
			}
			try
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				
				
				saveFileDialog.Filter = "konfiguracioni fajlovi (*.config)|*.config";
				saveFileDialog.FilterIndex = 0 ;
				saveFileDialog.RestoreDirectory = true ;
				
				if(saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					// Writes to the chosen file only; fileNameWithPath still names the opened
					// file, so a later F8 saves there.
					xmlConfig.Save(saveFileDialog.FileName);
					PorukaDlg.PrikaziPorukuOK("Fajl "+saveFileDialog.FileName + " uspešno snimljen");
				}
				
			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Snimanje fajla nije uspešno završeno",ex));
			}
		}

		private void btnOsveziListuServera_Click(object sender, System.EventArgs e)
		{
			
			// Processes pending messages so the window repaints before the dialog is shown and the
			// server lookup runs.
			System.Windows.Forms.Application.DoEvents();
			PorukaDlg.PrikaziDialog();

			// The server combo box is cleared and refilled on every click, in the order GetServers
			// returns.
			string[] svi = SqlServerHelper.GetServers();
			spisakServera.Items.Clear();
    		for (int x = 0; x < svi.Length; x++) 
				spisakServera.Items.Add(svi[x]);
			
			PorukaDlg.SakriDialog();
		}

		
		
		protected override bool ProcessCmdKey( ref Message message, Keys keys)
		{
			// Only messages with Msg 256 are matched against the function keys; a handled key
			// returns true so the focused control never receives it, and all other input goes to
			// the base.
			if (message.Msg ==256)
			{
				switch(keys)
				{
					case Keys.F2:
					OtvoriFajl();
						return true;
					case Keys.F3:
						KreirajNoviHubieKonfigFajl();
						return true;
					case Keys.F5:
						SnimiKao();
						return true;
					case Keys.F8:
						SnimiFajl();
						return true;
					case Keys.F9:
						KrajRada();
						return true;
					default:
						break;
				}

			}
			return base.ProcessCmdKey(ref message, keys);
		}


		private void KrajRada()
		{
			// The form closes only on a Yes answer.
			if (PorukaDlg.PrikaziDialogPitanjeDaNe("Dali ste sigurni da želite da napustite aplikaciju?")==DialogResult.Yes)
				this.Close() ;
		}

		private void spisakServera_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void btnSnimi_Click(object sender, System.EventArgs e)
		{
			SnimiFajl();
		}


		private void menuItem_Click(object sender, System.EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			// The menu item's text is the full path of the file, so it can be loaded directly;
			// errors from UcitajXMLFajl are shown in an error dialog.
			try
			{
				UcitajXMLFajl(mi.Text);
			}
			catch (Exception ex)
			{
				PorukaDlg.PrikaziGresku(new Exception("Greška u učitavanju konfiguracionog fajla",ex));
			}
		}
		private void menuItem_ClickLokacija(object sender, System.EventArgs e)
		{
			OtvoriFajl();
		}

		private void KreirajNoviHubieKonfigFajl()
		{
			// Asks before overwriting an existing file in the working directory; any answer other
			// than No continues.
			if (File.Exists(APP_CONFIG_FILE_NAME))
			{
				DialogResult result = PorukaDlg.PrikaziDialogPitanjeDaNe("Fajl Hubie.exe.config postoji u direktorijumu.\nDa li ste sigurni da želite da prepišete postojeći fajl?");
				if (result == DialogResult.No) return;
			}

			XmlDocument doc = new XmlDocument();
			// An empty standalone argument leaves the standalone attribute out of the declaration.
			doc.AppendChild(doc.CreateXmlDeclaration("1.0","UTF-8",""));
			XmlComment configComment = doc.CreateComment("Konfiguracioni fajl za aplikaciju Hubie 2003");
            doc.AppendChild(configComment);
			XmlNode rootNode = doc.CreateNode(XmlNodeType.Element, "configuration", "");
			doc.AppendChild(rootNode);
			XmlNode appSettings = doc.CreateNode(XmlNodeType.Element, "appSettings", "");
			rootNode.AppendChild(appSettings);

			// Each setting is preceded by an XML comment explaining it, and the settings are
			// written in a fixed order under appSettings.
			XmlComment commentConnStr = doc.CreateComment("Conn string. naziv servera ima i naziv instance koristiti samo jedno \\ npr. nazivservera\\nazivinstance");
			appSettings.AppendChild(commentConnStr);
			KreirajAtribut(appSettings, "DBConnStr", "Data Source=dbserver.example;Initial Catalog=HUBIE;User ID={0};Pwd={1};Integrated security=false",doc);
			XmlComment commentUser = doc.CreateComment("Podrazumevajuce korisnicko ime za pristup bazi");
			appSettings.AppendChild(commentUser);
			KreirajAtribut(appSettings, "UserID", "sa",doc);
			XmlComment commentPass = doc.CreateComment("Podrazumevajuca sifra za pristup bazi");
			appSettings.AppendChild(commentPass);
			KreirajAtribut(appSettings, "Password", "password",doc);
			XmlComment helpPath = doc.CreateComment("Putanja do help fajlova");
			appSettings.AppendChild(helpPath);
			KreirajAtribut(appSettings, "HelpPath", "Help\\",doc);
			XmlComment helpName = doc.CreateComment("Naziv help fajla");
			appSettings.AppendChild(helpName);
			KreirajAtribut(appSettings, "HelpName", "Hubie.chm",doc);
			XmlComment downloadPath = doc.CreateComment("Putanja do download direktorijum");
			appSettings.AppendChild(downloadPath);
			KreirajAtribut(appSettings,"DownloadPath","EpDownload\\",doc);
			XmlComment logFilePath = doc.CreateComment("Putanja do log fajlova");
			appSettings.AppendChild(logFilePath);
			KreirajAtribut(appSettings,"LogFilePath","LogFiles\\",doc);
			XmlComment templatesPath = doc.CreateComment("Putanja do Template direktorijuma");
			appSettings.AppendChild(templatesPath);
			KreirajAtribut(appSettings,"TemplatesPath","Templates\\",doc);
			XmlComment arhivaPath = doc.CreateComment("Putanja do Arhiva direktorijuma");
			appSettings.AppendChild(arhivaPath);
			KreirajAtribut(appSettings,"Arhiva","Arhiva\\",doc);
			XmlComment licenceServerIP = doc.CreateComment("IP Licence server");
			appSettings.AppendChild(licenceServerIP);
			KreirajAtribut(appSettings,"LicenceServerIP","LicenceServerIP\\",doc);
			XmlComment newVersionPath = doc.CreateComment("Naziv foldera gde se nalaze nove verzije");
			appSettings.AppendChild(newVersionPath);
			KreirajAtribut(appSettings,"NewVersionPath","NewVersionPath\\",doc);

			

			// The new document is only saved; xmlConfig, the key list and fileNameWithPath are
			// left as they were.
			doc.Save(APP_CONFIG_FILE_NAME);

		}

		/// <summary>
		/// Despite its parameter name, rootNode receives the new add element; for example,
		/// arguments ("HelpName", "Hubie.chm") append an add element with key="HelpName" and
		/// value="Hubie.chm".
		/// </summary>
		private void KreirajAtribut(XmlNode rootNode, string vrednostNameAtributa, string vrednostValueAtributa, XmlDocument doc)
		{
			XmlNode childNode = KreirajAddNode(doc);
			XmlAttribute attribute = doc.CreateAttribute("key");
			attribute.Value = vrednostNameAtributa;
			childNode.Attributes.Append(attribute);
			XmlAttribute attributeValue = doc.CreateAttribute("value");
			attributeValue.Value = vrednostValueAtributa;
			childNode.Attributes.Append(attributeValue);
			rootNode.AppendChild(childNode);
		}
		

		private XmlNode KreirajAddNode(XmlDocument doc) 
		{
			return doc.CreateNode(XmlNodeType.Element, "add", "");
		}

		

		

		private void btnKreirajNoviKonfigFajl_Click(object sender, System.EventArgs e)
		{
			KreirajNoviHubieKonfigFajl();
		}

		private void btnOtvori_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			
			// The menu is rebuilt on every mouse press, with any button, so newly created config
			// files appear without a restart.
			contextMenu1.MenuItems.Clear();
  
			string[] files = System.IO.Directory.GetFiles(Directory.GetCurrentDirectory(), "*.exe.config");
			for (int i=0; i<files.Length; i++)
			{
				// Each item's text is the file's full path, which menuItem_Click passes straight
				// to UcitajXMLFajl.
				contextMenu1.MenuItems.Add(new System.Windows.Forms.MenuItem( files[i], new System.EventHandler( menuItem_Click ) ));
			}
			// The last item always opens the file dialog, even when no config file is found.
			contextMenu1.MenuItems.Add(new System.Windows.Forms.MenuItem( "Otvori config fajl ...", new System.EventHandler(menuItem_ClickLokacija)));
			contextMenu1.Show(this.btnOtvori, new System.Drawing.Point(e.X, e.Y));
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
		
		}


		#endregion
		

	}
}
