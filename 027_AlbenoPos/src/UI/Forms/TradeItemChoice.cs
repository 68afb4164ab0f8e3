using System.Windows.Forms;
using System.Collections.Generic;
using static Albeno.Pos.Search;
using Albeno.Pos.Formats;


namespace Albeno.Pos.UI.Forms {
    /// <summary>
    /// Dijalog za odabir stavke računa.
    /// </summary>
    internal class TradeItemChoice : TextDialog
    {
        /// <summary>
        /// Pokazatelj trenutnog stanja dijaloga.
        /// </summary>
        private StatusType status = StatusType.Barcode;

        /// <summary>
        /// Lista koja se prikazuje.
        /// </summary>
        private readonly IList<ReceiptRecord> records;

        #region Enumerations

        /// <summary>
        /// Pokazatelj trenutnog stanja dijaloga.
        /// </summary>
        private enum StatusType
        {
            /// <summary>
            /// Unos barcode-a.
            /// </summary>
            Barcode,

            /// <summary>
            /// Odabir iz liste.
            /// </summary>
            List
        }

        #endregion
        #region Controls

        private System.ComponentModel.IContainer components;
        private Controls.Header header;
        private Controls.Results resultsSearch;
        private Controls.Push pushList;
        private Controls.Button buttonOk;

        #endregion

        #region Constructor


        /// <summary>
        /// Konstruktor dijaloga.
        /// </summary>
        /// <param name="message">Poruka u dijalogu.</param>
        /// <param name="title">Naslov dijaloga.</param>
        /// <param name="records">Stavke za odabir.</param>
        public TradeItemChoice(string message, string title, IList<ReceiptRecord> records )
            : base(message, title)
        {
            // Kept for OnEnter, which indexes this list by the current result position;
            // ShowRecords fills the view in the same order.
            this.records = records;

            this.InitializeComponent();
            // Must follow InitializeComponent, since resultsSearch is created there.
            this.ShowRecords( records );

            // The inherited end button is moved to the top-left corner so it does not collide with
            // pushList and buttonOk on the right.
            this.buttonEnd.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.buttonEnd.Location = new System.Drawing.Point(0, 0);
            this.status = StatusType.Barcode;
            // The list starts disabled because the dialog starts in barcode mode; ChangeList
            // enables it with the push button.
            this.resultsSearch.Enabled = false;
        }

        private void ShowRecords(IEnumerable<ReceiptRecord> records)
        {
            ResultCollection collection = new ResultCollection();
            // Display numbers start at 1 and follow list order, e.g. three records show as 1, 2,
            // 3.
            int itemId = 1;
            foreach (var record in records)
            {
                // Price formatted with thousands separators and two decimals, e.g. 1234.5 shows as
                // "1,234.50" under the local number format.
                collection.Add(new Result(record.Ptr,
                                          itemId,
                                          record.Fiscal.NameItemScreenDisplay,
                                          record.Fiscal.Price.ToString("#,##0.00", Digits.LocalFull)));
                itemId++;
            }

            this.resultsSearch.List = collection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Obrada ulazne strelice za odabir.
        /// </summary>
        /// <param name="keys">Strelica.</param>
        /// <returns>Uvijek true.</returns>
        protected override bool OnArrow(Keys keys)
        {
            // Arrows always go to the list, even in barcode mode where it is disabled.
            this.resultsSearch.OnArrow(keys);
            return true;
        }

        /// <summary>
        /// Obrada ulaznog operatora.
        /// </summary>
        /// <param name="keys">Operator.</param>
        /// <returns>Uvijek true.</returns>
        protected override bool OnOperator(Keys keys)
        {
            // Promjena ispisa liste.
            if (keys == Keys.L)
                this.pushList.Pushed = !this.pushList.Pushed;

            // Stop ostatku funkcionalnosti.
            return true;
        }

        /// <summary>
        /// Potvrda odabira.
        /// </summary>
        /// <returns>Uvijek true.</returns>
        protected override bool OnEnter()
        {
            switch (status)
            {
                case StatusType.List:
                    // The chosen line's barcode is sent through the keyboard as if scanned, so
                    // list picks and scans follow the same path; Current must be a valid index
                    // into records.
                    this.GetKeyboard().OnPacket(records[resultsSearch.Current].Barcode);
                    break;
                default:
                    // In barcode mode Enter keeps the base text-entry behaviour.
                    return base.OnEnter();
            }

            return true;
        }

        /// <summary>
        /// Potrebni dizajnerski kod.
        /// </summary>
        private void InitializeComponent()
        {
            header = new Albeno.Pos.UI.Controls.Header();
            resultsSearch = new Albeno.Pos.UI.Controls.Results();
            pushList = new Albeno.Pos.UI.Controls.Push();
            buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.SuspendLayout();
            // 
            // header
            // 
            header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            header.Location = new System.Drawing.Point(0, 0);
            header.Name = "header";
            header.Ptr = 459;
            header.Size = new System.Drawing.Size(800, 40);
            header.TabIndex = 2;
            // 
            // resultsSearch
            // 
            resultsSearch.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resultsSearch.Location = new System.Drawing.Point(0, 40);
            resultsSearch.Name = "resultsSearch";
            resultsSearch.Size = new System.Drawing.Size(800, 300);
            resultsSearch.TabIndex = 3;
            // 
            // pushList
            // 
            pushList.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pushList.Location = new System.Drawing.Point(600, 0);
            pushList.Name = "pushList";
            pushList.Size = new System.Drawing.Size(100, 40);
            pushList.Ptr = 41;
            pushList.PushChanged += new System.EventHandler(this.pushList_PushChanged);
            // 
            // buttonOk
            // 
            buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonOk.Enabled = false;
            buttonOk.Location = new System.Drawing.Point(700, 0);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new System.Drawing.Size(100, 40);
            buttonOk.Ptr = 39;
            buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
            // 
            // TradeItemChoice
            // 
            this.components = new System.ComponentModel.Container();
            this.Controls.Add(resultsSearch);
            this.Controls.Add(pushList);
            this.Controls.Add(buttonOk);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "TradeItemChoice";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Promjena dugmeta za prikaz proizvoda.
        /// </summary>
        /// <param name="sender">Objekat koji je okinuo događaj.</param>
        /// <param name="e">Argumenti događaja.</param>
        private void pushList_PushChanged(object sender, System.EventArgs e)
        {
            // Both the push button and the L operator key go through here, so status and enabled
            // states stay in step.
            this.ChangeList();
        }

        /// <summary>
        /// Prikaz proizvoda.
        /// </summary>
        private void ChangeList()
        {
            // Da li se ispisuje lista?
            this.resultsSearch.Enabled = this.buttonOk.Enabled = this.pushList.Pushed;

            // Da li ispis liste?
            if (this.pushList.Pushed)
                this.status = StatusType.List;
            else
                this.status = StatusType.Barcode;
        }

        /// <summary>
        /// Korišten resurs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Podešavanje stavki.
            if (disposing)
                 if (this.components != null)
                    this.components.Dispose();
            
            // Bazno čišćenje.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Potvrda odabrane stavke.
        /// </summary>
        /// <param name="sender">Objekat koji je okinuo događaj.</param>
        /// <param name="e">Argumenti događaja.</param>
        private void buttonOk_Clicked(object sender, System.EventArgs e)
        {
            // Šalje se ENTER.
            this.OnEnter();
        }

        #endregion
    }
}
