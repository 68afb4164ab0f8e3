using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The card transactions found by PosTransactionPrintLogOptional for a TID and date: the
    /// cashier prints again the slip of the marked transaction or the slips of the whole list.
    /// </summary>
    internal class PosTransactionPrintLogList : Base
    {
        private Albeno.Pos.UI.Controls.Button buttonSelected;
        private Albeno.Pos.UI.Controls.Button buttonAll;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Results resultsSearch;

        private Container components;
        private ResultCollection results = new ResultCollection();
        private readonly string header;
        private readonly string info2;
        private readonly Host host;
        private readonly IFiscal fiscal;
        private readonly List<AuthorizationReponse> list;

        public PosTransactionPrintLogList(Host host, List<AuthorizationReponse> list, PosTransactionPrintLogParameters parameters, IFiscal fiscal)
        {
            InitializeComponent();

            this.host = host;
            this.list = list;
            this.fiscal = fiscal;

            this.header = Strings.List[959];
            this.info2 = string.Format("Datum: {0}   TID: {1}", parameters.Date.ToString("dd.MM.yyyy"), parameters.TID);

            // One row per transaction, in the order the log returned them: date and time, card,
            // amount and authorization code.
            for (int i = 0; i < list.Count; i++)
            {
                AuthorizationReponse response = list[i];
                results.Add(new Result(i, i + 1,
                    string.Format("{0} {1}  {2} {3}  {4}", response.TransactionDate, response.TransactionTime, response.CardType, response.CardNumber, response.AuthorizationCode),
                    response.Amount1.ToString("N2", Albeno.Pos.Formats.Digits.Local)));
            }

            this.resultsSearch.List = results;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonSelected = new Albeno.Pos.UI.Controls.Button();
            this.buttonAll = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.SuspendLayout();
            // 
            // buttonSelected
            // 
            this.buttonSelected.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonSelected.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonSelected.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonSelected.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonSelected.Location = new System.Drawing.Point(3, 4);
            this.buttonSelected.Name = "buttonSelected";
            this.buttonSelected.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonSelected.Ptr = 962;
            this.buttonSelected.Size = new System.Drawing.Size(149, 32);
            this.buttonSelected.TabIndex = 1;
            this.buttonSelected.Clicked += new System.EventHandler(this.buttonSelected_Clicked);
            // 
            // buttonAll
            // 
            this.buttonAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonAll.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonAll.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonAll.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonAll.Location = new System.Drawing.Point(155, 4);
            this.buttonAll.Name = "buttonAll";
            this.buttonAll.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonAll.Ptr = 961;
            this.buttonAll.Size = new System.Drawing.Size(149, 32);
            this.buttonAll.TabIndex = 2;
            this.buttonAll.Clicked += new System.EventHandler(this.buttonAll_Clicked);
            // 
            // buttonEnd
            // 
            this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(136)))), ((int)(((byte)(130)))));
            this.buttonEnd.ButtonKeysArgs = System.Windows.Forms.Keys.None;
            this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.buttonEnd.Location = new System.Drawing.Point(648, 4);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(107)))));
            this.buttonEnd.Ptr = 36;
            this.buttonEnd.Size = new System.Drawing.Size(149, 32);
            this.buttonEnd.TabIndex = 3;
            this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
            // 
            // resultsSearch
            // 
            this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsSearch.Location = new System.Drawing.Point(2, 81);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new System.Drawing.Size(796, 517);
            this.resultsSearch.TabIndex = 4;
            // 
            // PosTransactionPrintLogList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.resultsSearch);
            this.Controls.Add(this.buttonSelected);
            this.Controls.Add(this.buttonAll);
            this.Controls.Add(this.buttonEnd);
            this.Name = "PosTransactionPrintLogList";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Prints the slip of each response again, as the terminal of its protocol prints it;
        /// returns false when a slip could not be printed.
        /// </summary>
        private bool Print(IEnumerable<AuthorizationReponse> responses)
        {
            foreach (AuthorizationReponse response in responses)
            {
                IPosTerminal posTerminal = PosTerminalConfigurationDummy.CreateConfiguration(response.ECRProtocolType, host);
                INonFiscalPrintManager slip = new NonFiscalPrintFactory().Create(host, response, response.EftTransactionType,
                    response.Amount1.ToString("0.00", Albeno.Pos.Formats.Digits.Local), response.Installments, ((FiscalBase)fiscal).PaperWidth, posTerminal);
                if (slip == null)
                    continue;

                IPosTerminalNonFiscalPrintManager manager = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, this, fiscal, "Platne kartice - arhiva");
                if (!manager.Print(slip, 1))
                    return false;
            }

            return true;
        }

        private void buttonSelected_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            if (this.resultsSearch.Current < 0 || this.resultsSearch.Current >= list.Count)
                return;

            Print(new AuthorizationReponse[] { list[this.resultsSearch.Current] });
        }

        private void buttonAll_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            Print(list);
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            if (this.DesignMode)
                return;

            this.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.Red, 1, 1, Width - 1, 36 + 1);
            e.Graphics.DrawString(this.header, Albeno.Pos.UI.Graphics.Fonts.Bold8, Albeno.Pos.UI.Graphics.Brushes.White, new RectangleF(1, 1, Width - 2, 42), Albeno.Pos.UI.Graphics.Formats.Center);

            e.Graphics.FillRectangle(Albeno.Pos.UI.Graphics.Brushes.BlueCustom, 3, 36 + 1 + 3, Width - 5, 20 * 2);
            e.Graphics.DrawString(this.info2, Albeno.Pos.UI.Graphics.Fonts.Bold10, Albeno.Pos.UI.Graphics.Brushes.Black, new RectangleF(1, 36 + 2 + 1, Width - 2, 21 * 2), Albeno.Pos.UI.Graphics.Formats.Center);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override bool OnEnter()
        {
            this.buttonSelected_Clicked(this, null);
            return true;
        }

        protected override bool OnEscape()
        {
            this.buttonEnd_Clicked(this, EventArgs.Empty);
            return true;
        }

        protected override bool OnArrow(Keys keys)
        {
            this.resultsSearch.OnArrow(keys);
            return false;
        }
    }
}
