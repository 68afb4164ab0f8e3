/*
 * Dialog that asks for a partner's number of days. It returns the number in Result with
 * DialogResult.OK, or closes with Cancel from the end button or Escape. Key presses from the base
 * form go to the on-screen digit pad, whose Owner is the days control. Enter on the days control
 * raises EditsEnter, which checks the number against maximalDays.
 */
using System;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
  internal class PartnersDays:
    Base
  {
    public PartnersDays(DateTime date , string regex , string partner , decimal total, int maximalDays)
      {
        this.maximalDays = maximalDays;

      InitializeComponent();

      // Outside touch mode the end button and digit pad are hidden, so Escape is the way to
      // cancel.
      if ( ! Touch )
        buttonEnd.Visible=digitsDays.Visible=false;

      daysPartner.Set(date ,regex ,partner ,total );
      digitsDays.Owner=this.daysPartner;
    }

#region Variables globales
    private readonly int  maximalDays;
    public int             Result;
    private Albeno.Pos.UI.Controls.Button   buttonEnd;
    private Albeno.Pos.UI.Controls.Days     daysPartner;
    private Albeno.Pos.UI.Controls.Digits   digitsDays;
    private System.ComponentModel.Container  components;
#endregion
#region ProcedureEstandars
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)  components.Dispose();
        base.Dispose(disposing);
    }
#endregion
#region InitializeComponent
    private void InitializeComponent()
    {
      this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
      this.daysPartner = new Albeno.Pos.UI.Controls.Days();
      this.digitsDays = new Albeno.Pos.UI.Controls.Digits();

      this.SuspendLayout();

      buttonEnd.Anchor = AnchorStyles.Top;
      buttonEnd.Location = new System.Drawing.Point(350, 0);
      buttonEnd.Name = "buttonEnd";
      buttonEnd.Ptr = 36;
      buttonEnd.Size = new System.Drawing.Size(100, 40);
      buttonEnd.TabIndex = 8;
      buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);

      daysPartner.Anchor = AnchorStyles.Bottom;
      daysPartner.Location = new System.Drawing.Point(160 ,180 );
      daysPartner.Name = "daysPartner";
      daysPartner.Size = new System.Drawing.Size(480 ,140 );
      daysPartner.TabIndex = 9;
      daysPartner.EditsEnter += new EventHandler(daysPartner_EditsEnter);

      digitsDays.Anchor = AnchorStyles.Bottom;
      digitsDays.Location = new System.Drawing.Point(280 ,360 );
      digitsDays.Name = "digitsDays";
      digitsDays.Size = new System.Drawing.Size(240 ,240 );
      digitsDays.TabIndex = 10;

      AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      ClientSize = new System.Drawing.Size(800, 600);
      Controls.Add(this.digitsDays);
      Controls.Add(this.daysPartner);
      Controls.Add(this.buttonEnd);
      Name = "Rights";
      WindowState = FormWindowState.Maximized;
      this.ResumeLayout(false);
    }
#endregion
#region Events
    private void buttonEnd_Clicked(object sender ,System.EventArgs e)
    {
      DialogResult=DialogResult.Cancel;
      Close();
    }
    /// <summary>
    /// Result is set only on accepted input, so a cancelled dialog leaves it at its default.
    /// </summary>
    private void daysPartner_EditsEnter(object sender, EventArgs e)
    {
        // A maximalDays of 0 means no limit. Otherwise a larger entry shows a message and keeps
        // the dialog open. For example, with a limit of 30, an entry of 45 is refused and 30 is
        // accepted.
        if (this.maximalDays != 0 && daysPartner.Number > this.maximalDays)
        {
            Message.Show(this, Strings.List[0], Strings.List[145], Strings.List[569]);
            return;
        }

      Result=daysPartner.Number;
      DialogResult=DialogResult.OK;
      Close();
    }
#endregion
#region Procedures
    /// <summary>
    /// The decimal key is consumed with no effect, digit, delete and enter keys go to the digit
    /// pad, and Escape acts like the end button.
    /// </summary>
    protected override bool OnDecimal      (){                     return true;}
    protected override bool OnDelete       (){digitsDays.OnDelete();return true;}
    protected override bool OnDigit(char digit){digitsDays.OnDigit(digit);return true;}
    protected override bool OnEnter        (){digitsDays.OnEnter ();return true;}
    protected override bool OnEscape       (){buttonEnd_Clicked(null ,null);return true;}
#endregion
  }
}
