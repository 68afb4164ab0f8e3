/*
 * Lets the user type a query, has the host fill a result list for it, then shows that list so one
 * entry can be picked and handed back. The form works in two modes, held in the inherited Ptr: 0
 * while the input line and on-screen keyboards are active, and 1 while the result list is shown.
 * Each key override checks that mode before passing the key to a keyboard, the list or a button.
 * After the form closes, callers read ResultStatus and Result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
  internal class Persons : Base
  {
    public enum ResultStatusType
    {
      Cancel=0,
      AcceptDefault=1,
      AcceptOther=2
    }

    private readonly Master owner;
    private readonly Albeno.Pos.Hosts.Host host;
    /// <summary>
    /// Set to Cancel in the constructor and changed only when a result is accepted, so any other
    /// way of closing reports Cancel.
    /// </summary>
    private Persons.ResultStatusType resultStatus;
    private Albeno.Pos.Search.Result result;
    private Albeno.Pos.UI.Controls.Header headerSearch;
    private Albeno.Pos.UI.Controls.Button buttonEnd;
    private Albeno.Pos.UI.Controls.Button buttonBack;
    private Albeno.Pos.UI.Controls.Button buttonOk;
    private Albeno.Pos.UI.Controls.WhatInput whatSearch;
    private System.ComponentModel.Container components=null;
    private Albeno.Pos.UI.Controls.Results resultsSearch;
    private Albeno.Pos.UI.Controls.Letters lettersWhats;
    private System.Windows.Forms.Panel panelWhats;
    private Albeno.Pos.UI.Controls.Button button1;
    private Albeno.Pos.UI.Controls.Digits digitsMaster;
    /// <summary>
    /// Counts button1 clicks; its value modulo 3 picks which keyboard is shown and which Ptr the
    /// button gets.
    /// </summary>
    private int xCntr=0;

    private void InitializeComponent()
    {
        this.panelWhats = new System.Windows.Forms.Panel();
        this.digitsMaster = new Albeno.Pos.UI.Controls.Digits();
        this.lettersWhats = new Albeno.Pos.UI.Controls.Letters();
        this.resultsSearch = new Albeno.Pos.UI.Controls.Results();
        this.buttonOk = new Albeno.Pos.UI.Controls.Button();
        this.buttonBack = new Albeno.Pos.UI.Controls.Button();
        this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
        this.headerSearch = new Albeno.Pos.UI.Controls.Header();
        this.whatSearch = new Albeno.Pos.UI.Controls.WhatInput();
        this.button1 = new Albeno.Pos.UI.Controls.Button();
        this.panelWhats.SuspendLayout();
        this.SuspendLayout();
        // 
        // panelWhats
        // 
        this.panelWhats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.panelWhats.Controls.Add(this.digitsMaster);
        this.panelWhats.Controls.Add(this.lettersWhats);
        this.panelWhats.Location = new System.Drawing.Point(0, 80);
        this.panelWhats.Name = "panelWhats";
        this.panelWhats.Size = new System.Drawing.Size(800, 520);
        this.panelWhats.TabIndex = 12;
        // 
        // digitsMaster
        // 
        this.digitsMaster.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this.digitsMaster.Location = new System.Drawing.Point(280, 280);
        this.digitsMaster.Name = "digitsMaster";
        this.digitsMaster.Size = new System.Drawing.Size(240, 240);
        this.digitsMaster.TabIndex = 13;
        // 
        // lettersWhats
        // 
        this.lettersWhats.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this.lettersWhats.Location = new System.Drawing.Point(10, 280);
        this.lettersWhats.Name = "lettersWhats";
        this.lettersWhats.Size = new System.Drawing.Size(780, 240);
        this.lettersWhats.TabIndex = 0;
        // 
        // resultsSearch
        // 
        this.resultsSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.resultsSearch.Location = new System.Drawing.Point(0, 80);
        this.resultsSearch.Name = "resultsSearch";
        this.resultsSearch.Size = new System.Drawing.Size(800, 520);
        this.resultsSearch.TabIndex = 11;
        // 
        // buttonOk
        // 
        this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonOk.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.buttonOk.Location = new System.Drawing.Point(700, 40);
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.buttonOk.Ptr = 39;
        this.buttonOk.Size = new System.Drawing.Size(100, 40);
        this.buttonOk.TabIndex = 9;
        this.buttonOk.Visible = false;
        this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
        // 
        // buttonBack
        // 
        this.buttonBack.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        this.buttonBack.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.buttonBack.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.buttonBack.Location = new System.Drawing.Point(0, 0);
        this.buttonBack.Name = "buttonBack";
        this.buttonBack.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.buttonBack.Ptr = 37;
        this.buttonBack.Size = new System.Drawing.Size(119, 40);
        this.buttonBack.TabIndex = 8;
        this.buttonBack.Visible = false;
        this.buttonBack.Clicked += new System.EventHandler(this.buttonBack_Clicked);
        // 
        // buttonEnd
        // 
        this.buttonEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.buttonEnd.Location = new System.Drawing.Point(700, 0);
        this.buttonEnd.Name = "buttonEnd";
        this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.buttonEnd.Ptr = 36;
        this.buttonEnd.Size = new System.Drawing.Size(100, 40);
        this.buttonEnd.TabIndex = 7;
        this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
        // 
        // headerSearch
        // 
        this.headerSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.headerSearch.Location = new System.Drawing.Point(0, 0);
        this.headerSearch.Name = "headerSearch";
        this.headerSearch.Ptr = 595;
        this.headerSearch.Size = new System.Drawing.Size(800, 40);
        this.headerSearch.TabIndex = 1;
        // 
        // whatSearch
        // 
        this.whatSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.whatSearch.Location = new System.Drawing.Point(0, 40);
        this.whatSearch.MaxLength = 30;
        this.whatSearch.MinLength = 2;
        this.whatSearch.Name = "whatSearch";
        this.whatSearch.Size = new System.Drawing.Size(800, 40);
        this.whatSearch.TabIndex = 10;
        this.whatSearch.EditsEnter += new System.EventHandler(this.whatSearch_EditsEnter);
        // 
        // button1
        // 
        this.button1.BackColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.button1.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.button1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.button1.Location = new System.Drawing.Point(0, 40);
        this.button1.Name = "button1";
        this.button1.PressedColor = System.Drawing.Color.White;
        this.button1.Ptr = 596;
        this.button1.Size = new System.Drawing.Size(119, 40);
        this.button1.TabIndex = 13;
        this.button1.Clicked += new System.EventHandler(this.button1_Clicked);
        // 
        // Persons
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
        this.ClientSize = new System.Drawing.Size(800, 600);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.panelWhats);
        this.Controls.Add(this.resultsSearch);
        this.Controls.Add(this.buttonOk);
        this.Controls.Add(this.buttonBack);
        this.Controls.Add(this.buttonEnd);
        this.Controls.Add(this.headerSearch);
        this.Controls.Add(this.whatSearch);
        this.Name = "Persons";
        this.panelWhats.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    protected override void Dispose(bool disposing)
    {
      if(disposing&&components!=null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public Persons(Albeno.Pos.Hosts.Host host, Master owner)
    {
      InitializeComponent();

      // Replaces the designer limits of 30 and 2, so queries of up to 50 characters, including
      // empty ones, reach EditsEnter.
      whatSearch.MaxLength=50;
      whatSearch.MinLength=0;

      this.host=host;
      this.owner=owner;

      digitsMaster.Owner = whatSearch;
      lettersWhats.Visible = false;
      // Without a touch screen, the End button and both on-screen keyboards are hidden, and input
      // comes only through the key overrides below.
      if (!Base.Touch)
      {
          buttonEnd.Visible = lettersWhats.Visible = digitsMaster.Visible = false;
      }

      resultStatus = Persons.ResultStatusType.Cancel;
    }

    public Persons.ResultStatusType ResultStatus
    {
      get
      {
        return resultStatus;
      }
    }

    public Albeno.Pos.Search.Result Result
    {
      get
      {
        return result;
      }
      set
      {
        result=value;
      }
    }

    private void buttonBack_Clicked(object sender, System.EventArgs e)
    {
        if (Albeno.Pos.UI.Forms.Base.Touch)
        {
            buttonBack.Visible = buttonOk.Visible = false;
        }
        // Clears the query through whichever keyboard is showing before input is enabled again.
        if (lettersWhats.Visible) { lettersWhats.OnDelete(); }
        if (digitsMaster.Visible) { digitsMaster.OnDelete(); }
      whatSearch.Enabled=true;
      Ptr=0;
      panelWhats.BringToFront();
      // The list is cleared and then set to null, so ChooseResult returns false until a new search
      // fills it.
      resultsSearch.List.Clear();
      resultsSearch.List=null;
    }

    private void buttonEnd_Clicked(object sender, System.EventArgs e)
    {
      Close();
    }

    private void buttonOk_Clicked(object sender, System.EventArgs e)
    {
      if(!ChooseResult())
      {
        return;
      }
      resultStatus=Persons.ResultStatusType.AcceptDefault;
      Close();
    }

    private bool ChooseResult()
    {
      // The list is null in input mode and after Back, so Ok or Enter then leaves the form open.
      if(resultsSearch.List==null)
      {
        return false;
      }

      // Takes the entry under the list's Current cursor; a null entry there also counts as no
      // choice.
      Albeno.Pos.Search.Result result=resultsSearch.List[resultsSearch.Current];
      if(result==null)
      {
        return false;
      }

      this.result=result;
      return true;
    }

    private void whatSearch_EditsEnter(object sender, System.EventArgs e)
    {
      Albeno.Pos.Search search=new Albeno.Pos.Search(whatSearch.Buffer);

      Wait wait = Wait.Show(Strings.List[156]);

        // The query is passed as a number only while button1.Ptr is 596, which holds at start and
        // after every third click. Text that does not parse, or does not fit in a long, leaves it
        // at 0.
        long modelCardNumber = 0;
        try
        {
            if (button1.Ptr == 596)
            {
                modelCardNumber = Convert.ToInt64(whatSearch.Buffer);
            }
        }
        catch
        {
            modelCardNumber = 0;
        }
        // The host fills search.Results in place. A non-null Errors is shown as a message, and the
        // form stays in input mode.
        Errors errors =host.Basket(search.Results, whatSearch.Buffer, modelCardNumber);

      wait.Hide();
      if(errors!=null)
      {
        Message.Show(this, Strings.List[2], Strings.List[69], errors.Message);
      }
      else
      {
        resultsSearch.List=search.Results;
        
        // With exactly one hit, that result is accepted without showing the list.
        if(search.Results.Count==1)
        {
          Logger.Log.Debug("Found only one pro-forma invoice (person). Showing items directly.");
          wait.Close(); 
          result=search.Results[0];
          resultStatus=Persons.ResultStatusType.AcceptDefault;
          Close();
        }
        if (Albeno.Pos.UI.Forms.Base.Touch)
        {
            buttonBack.Visible = buttonOk.Visible = true;
        }
        whatSearch.Enabled = false;
        // Switches to result mode; the keyboard panel goes behind resultsSearch, which covers the
        // same area.
        Ptr=1;
        panelWhats.SendToBack();
      }

      wait.Close();
    }

    protected override bool OnArrow(Keys keys)
    {
        // In result mode, arrows move through the list. In input mode, Next, Left and Right cycle
        // the keyboard as button1 does, and other keys are ignored.
        if (Ptr == 1) { resultsSearch.OnArrow(keys); }
        else
        {
            switch (keys)
            {
                case Keys.Up: break;
                case Keys.Next:
                case Keys.Left:
                case Keys.Right:
                    button1_Clicked(null, null);
                    break;

            }
        }
      return(true);
    }

    protected override bool OnBoard()
    {
        if (lettersWhats.Visible) { lettersWhats.OnBoard(); }
      return(true);
    }

    protected override bool OnDelete()
    {
      if(Ptr==0)
      {
          if (lettersWhats.Visible) { lettersWhats.OnDelete(); }
          if (digitsMaster.Visible) { digitsMaster.OnDelete(); }
      }
      else if(buttonBack.Enabled)
      {
          // In result mode, Delete acts as Back while that button is enabled.
          buttonBack_Clicked(null, null);
      }
      return(true);
    }

    protected override bool OnDigit(char digit)
    {
      if(Ptr==0)
      {
        if (lettersWhats.Visible) { lettersWhats.OnDigit(digit); }
        if (digitsMaster.Visible) { digitsMaster.OnDigit(digit); }
      }
      return(true);
    }

    protected override bool OnEnter()
    {
      if(Ptr==0)
      {
          if (lettersWhats.Visible) { lettersWhats.OnEnter(); }
          if (digitsMaster.Visible) { digitsMaster.OnEnter(); }
      }
      else
      {
        // In result mode, Enter accepts the current list entry, as Ok does.
        buttonOk_Clicked(null, null);
      }
      return(true);
    }

    protected override bool OnEscape()
    {
      if(Ptr==0)
      {
        buttonEnd_Clicked(null, null);
      }
      else
      {
        buttonBack_Clicked(null, null);
      }
      return(true);
    }

    protected override bool OnLetter(char letter)
    {
        if (Ptr == 0 && lettersWhats.Visible)
        {
            lettersWhats.OnLetter(letter);
      }
      return(true);
    }

    protected override bool OnSpace()
    {
        if (Ptr == 0 && lettersWhats.Visible)
        {
            lettersWhats.OnSpace();
      }
      return(true);
    }

    private void button1_Clicked(object sender, System.EventArgs e)
    {
        // Ignored in result mode, so the keyboard cannot change while the list is shown.
        if(!whatSearch.Enabled) { return; }
        whatSearch.OnDelete();
        xCntr++;
        // Trace from start (xCntr 0, Ptr 596): click 1 gives 1, so letters and Ptr 597; click 2
        // gives 2, so digits and Ptr 589; click 3 gives 0, so digits and Ptr 596 again.
        if (xCntr % 3 == 2)
        {
            button1.Ptr = 589;
            lettersWhats.Visible = false;
            digitsMaster.Visible = true;
            digitsMaster.Owner = whatSearch;
        }
        else if (xCntr % 3 == 1)
        {
            button1.Ptr = 597;
            lettersWhats.Visible = true;
            digitsMaster.Visible = false;
            lettersWhats.Owner = whatSearch;
        }
        else
        {
            button1.Ptr = 596;
            lettersWhats.Visible = false;
            digitsMaster.Visible = true;
            digitsMaster.Owner = whatSearch;
        }
    }
  }
}
