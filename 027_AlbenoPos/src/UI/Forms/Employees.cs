/*
 * Searches employees by a typed text and lets the user pick one from the results. The form has two
 * modes held in base.Ptr: 0 while the search text is entered and 1 while results are browsed. Each
 * key override below routes its key by that value. Entering the text calls the host lookup, shows
 * the list and switches to mode 1, and Back clears the list and returns to mode 0. A caller reads
 * ResultStatus and Result after the form closes, and ResultStatus stays Cancel unless OK picked a
 * row.
 */
namespace Albeno.Pos.UI.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Albeno.Pos;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI;
    using Albeno.Pos.UI.Controls;
    using Point = System.Drawing.Point;

    internal class Employees : Base
    {
        private Albeno.Pos.UI.Controls.Button buttonBack;
        private Albeno.Pos.UI.Controls.Button buttonEnd;
        private Albeno.Pos.UI.Controls.Button buttonOk;
        private Container components;
        private readonly Host host;
        private Albeno.Pos.UI.Controls.Header headerSearch;
        private Letters lettersWhats;
        private Panel panelWhats;
        /// <summary>
        /// Starts as Cancel and becomes AcceptDefault only in buttonOk_Clicked, so closing through
        /// End or Escape reports Cancel.
        /// </summary>
        private ResultStatusType resultStatus;
        private Albeno.Pos.Search.Result result;
        private Albeno.Pos.UI.Controls.Results resultsSearch;
        private Albeno.Pos.UI.Controls.WhatInput whatSearch;

        public Employees(Host host)
        {
            this.InitializeComponent();
            // These limits override the 30 and 2 that InitializeComponent sets, so they must stay
            // after that call.
            this.whatSearch.MaxLength = 60;
            this.whatSearch.MinLength = 0;
            this.host = host;
            this.lettersWhats.Owner = this.whatSearch;
            // Without touch mode the End button and the on-screen letters are hidden, and the key
            // handlers check lettersWhats.Visible and then skip forwarding keys to it.
            if (!Base.Touch)
            {
                this.buttonEnd.Visible = this.lettersWhats.Visible = false;
            }
            this.resultStatus = ResultStatusType.Cancel;
        }

        private void buttonBack_Clicked(object sender, EventArgs e)
        {
            if (Base.Touch)
            {
                // The two buttons are shown only in touch mode when results appear, so they are
                // hidden again here.
                this.buttonBack.Visible = this.buttonOk.Visible = false;
            }
            if (this.lettersWhats.Visible)
            {
                this.lettersWhats.OnDelete();
            }
            this.whatSearch.Enabled = true;
            base.Ptr = 0;
            this.panelWhats.BringToFront();
            this.resultsSearch.List.Clear();
            // With List null, ChooseResult returns false, so OK and Enter do nothing until a new
            // search succeeds.
            this.resultsSearch.List = null;
        }

        private void buttonEnd_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonOk_Clicked(object sender, EventArgs e)
        {
            // The form closes only when a row was picked; otherwise it stays open with its status
            // unchanged.
            if (this.ChooseResult())
            {
                this.resultStatus = ResultStatusType.AcceptDefault;
                Close();
            }
        }

        private bool ChooseResult()
        {
            if (this.resultsSearch.List != null)
            {
                Albeno.Pos.Search.Result result = this.resultsSearch.List[this.resultsSearch.Current];
                if (result != null)
                {
                    this.result = result;
                    return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelWhats = new Panel();
            this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
            this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
            this.buttonOk = new Albeno.Pos.UI.Controls.Button();
            this.buttonBack = new Albeno.Pos.UI.Controls.Button();
            this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
            this.headerSearch = new Albeno.Pos.UI.Controls.Header();
            this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
            this.panelWhats.SuspendLayout();
            base.SuspendLayout();
            this.panelWhats.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelWhats.Controls.Add(this.lettersWhats);
            this.panelWhats.Location = new Point(0, 80);
            this.panelWhats.Name = "panelWhats";
            this.panelWhats.Size = new Size(800, 520);
            this.panelWhats.TabIndex = 12;
            this.lettersWhats.Anchor = AnchorStyles.Bottom;
            this.lettersWhats.Location = new Point(10, 280);
            this.lettersWhats.Name = "lettersWhats";
            this.lettersWhats.Size = new Size(780, 240);
            this.lettersWhats.TabIndex = 0;
            this.resultsSearch.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.resultsSearch.Location = new Point(0, 80);
            this.resultsSearch.Name = "resultsSearch";
            this.resultsSearch.ResultExtendedPreviewModel = Albeno.Pos.UI.Controls.ResultExtendedPreviewModel.RegularPreview;
            this.resultsSearch.Size = new Size(800, 520);
            this.resultsSearch.TabIndex = 11;
            this.buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonOk.BackColor = Color.FromArgb(0xff, 0xff, 0xff);
            this.buttonOk.BorderColor = Color.FromArgb(0x8a, 0x88, 130);
            this.buttonOk.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.buttonOk.Location = new Point(700, 40);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.PressedColor = Color.FromArgb(0xff, 0xc6, 0x6b);
            this.buttonOk.Ptr = 0x27;
            this.buttonOk.Size = new Size(100, 40);
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Visible = false;
            this.buttonOk.Clicked += new EventHandler(this.buttonOk_Clicked);
            this.buttonBack.BackColor = Color.FromArgb(0xff, 0xff, 0xff);
            this.buttonBack.BorderColor = Color.FromArgb(0x8a, 0x88, 130);
            this.buttonBack.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.buttonBack.Location = new Point(0, 0);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.PressedColor = Color.FromArgb(0xff, 0xc6, 0x6b);
            this.buttonBack.Ptr = 0x25;
            this.buttonBack.Size = new Size(0x77, 40);
            this.buttonBack.TabIndex = 8;
            this.buttonBack.Visible = false;
            this.buttonBack.Clicked += new EventHandler(this.buttonBack_Clicked);
            this.buttonEnd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonEnd.BackColor = Color.FromArgb(0xff, 0xff, 0xff);
            this.buttonEnd.BorderColor = Color.FromArgb(0x8a, 0x88, 130);
            this.buttonEnd.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0xee);
            this.buttonEnd.Location = new Point(700, 0);
            this.buttonEnd.Name = "buttonEnd";
            this.buttonEnd.PressedColor = Color.FromArgb(0xff, 0xc6, 0x6b);
            this.buttonEnd.Ptr = 0x24;
            this.buttonEnd.Size = new Size(100, 40);
            this.buttonEnd.TabIndex = 7;
            this.buttonEnd.Clicked += new EventHandler(this.buttonEnd_Clicked);
            this.headerSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.headerSearch.Location = new Point(0, 0);
            this.headerSearch.Name = "headerSearch";
            this.headerSearch.Ptr = 0x2ed;
            this.headerSearch.Size = new Size(800, 40);
            this.headerSearch.TabIndex = 1;
            this.whatSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.whatSearch.Location = new Point(0, 40);
            this.whatSearch.MarkerLength = 0;
            this.whatSearch.MaxLength = 30;
            this.whatSearch.MinLength = 2;
            this.whatSearch.Name = "whatSearch";
            this.whatSearch.Size = new Size(800, 40);
            this.whatSearch.TabIndex = 10;
            this.whatSearch.EditsEnter += new EventHandler(this.whatSearch_EditsEnter);
            base.AutoScaleBaseSize = new Size(5, 14);
            base.ClientSize = new Size(800, 600);
            base.Controls.Add(this.panelWhats);
            base.Controls.Add(this.resultsSearch);
            base.Controls.Add(this.buttonOk);
            base.Controls.Add(this.buttonBack);
            base.Controls.Add(this.buttonEnd);
            base.Controls.Add(this.headerSearch);
            base.Controls.Add(this.whatSearch);
            base.Name = "Employees";
            this.panelWhats.ResumeLayout(false);
            base.ResumeLayout(false);
            
        }

        protected override bool OnArrow(Keys keys)
        {
            // Arrows move the selection only in results mode, and returning true marks every arrow
            // as handled.
            if (base.Ptr == 1)
            {
                this.resultsSearch.OnArrow(keys);
            }
            return true;
        }

        protected override bool OnBoard()
        {
            if (this.lettersWhats.Visible)
            {
                this.lettersWhats.OnBoard();
            }
            return true;
        }

        /// <summary>
        /// In entry mode Delete removes input through the letters control; in results mode it acts
        /// as Back, if that button is enabled.
        /// </summary>
        protected override bool OnDelete()
        {
            if (base.Ptr == 0)
            {
                if (this.lettersWhats.Visible)
                {
                    this.lettersWhats.OnDelete();
                }
            }
            else if (this.buttonBack.Enabled)
            {
                this.buttonBack_Clicked(null, null);
            }
            return true;
        }

        protected override bool OnDigit(char digit)
        {
            if ((base.Ptr == 0) && this.lettersWhats.Visible)
            {
                this.lettersWhats.OnDigit(digit);
            }
            return true;
        }

        protected override bool OnEnter()
        {
            if (base.Ptr == 0)
            {
                if (this.lettersWhats.Visible)
                {
                    this.lettersWhats.OnEnter();
                }
            }
            else
            {
                this.buttonOk_Clicked(null, null);
            }
            return true;
        }

        /// <summary>
        /// Escape closes the form from entry mode, leaving status Cancel, and goes back to entry
        /// from results mode.
        /// </summary>
        protected override bool OnEscape()
        {
            if (base.Ptr == 0)
            {
                this.buttonEnd_Clicked(null, null);
            }
            else
            {
                this.buttonBack_Clicked(null, null);
            }
            return true;
        }

        protected override bool OnLetter(char letter)
        {
            if ((base.Ptr == 0) && this.lettersWhats.Visible)
            {
                this.lettersWhats.OnLetter(letter);
            }
            return true;
        }

        protected override bool OnSpace()
        {
            if ((base.Ptr == 0) && this.lettersWhats.Visible)
            {
                this.lettersWhats.OnSpace();
            }
            return true;
        }

        private void whatSearch_EditsEnter(object sender, EventArgs e)
        {
            // search.Results is filled by the host call below and then handed to the results list.
            Albeno.Pos.Search search = new Albeno.Pos.Search(this.whatSearch.Buffer);
            Wait wait = Wait.Show(Strings.List[0x9c]);
            Albeno.Pos.Errors errors = this.host.Employee(search.Results, this.whatSearch.Buffer, 0);
            wait.Hide();
            // On error the message is shown and the form stays in entry mode with the input still
            // enabled.
            if (errors != null)
            {
                Albeno.Pos.UI.Forms.Message.Show(this, Strings.List[2], Strings.List[0x45], errors.Message);
            }
            else
            {
                this.resultsSearch.List = search.Results;
                if (Base.Touch)
                {
                    this.buttonBack.Visible = this.buttonOk.Visible = true;
                }
                this.whatSearch.Enabled = false;
                base.Ptr = 1;
                // panelWhats and resultsSearch share location and size, so sending the panel back
                // reveals the list.
                this.panelWhats.SendToBack();
            }
            wait.Close();
        }

        public ResultStatusType ResultStatus
        {
            get
            {
                return this.resultStatus;
            }
        }

        public Albeno.Pos.Search.Result Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }

        public enum ResultStatusType
        {
            AcceptDefault = 1,
            AcceptOther = 2,
            Cancel = 0
        }
    }
}
