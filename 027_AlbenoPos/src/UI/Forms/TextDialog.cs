/*
 * Runs a full-screen modal text entry. An on-screen Digits or Letters keypad, picked by Keyboard,
 * feeds a TextInput. Key events arriving through the Base overrides and card-reader data are all
 * routed through GetKeyboard to whichever keypad is active. When the input raises EditsEnter, an
 * optional validator checks the buffer. On failure the dialog shows a message and deletes input,
 * and on success it closes with OK. The End button and Escape both close with Cancel. Callers set
 * Keyboard, Validator and ValidationFailureMessage before ShowDialog, then read DialogText.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Edits;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
  /// <summary>
  /// For use on Touch screen only.
  /// </summary>
  internal class TextDialog : Base, IExtensionForm
  {
    // FIELDS ------------------------------------------------------------------ //
    #region FIELDS

    private Container components;

    /// <summary>
    /// Closes the dialog with Cancel. The two-argument constructor hides it when Touch is false.
    /// </summary>
    protected Albeno.Pos.UI.Controls.Button buttonEnd;

    private TextInput textInputRights;

    private Digits digits;

    private Albeno.Pos.UI.Controls.Letters letters;

    private MessagePanel messagePanel;

    /// <summary>
    /// Optional. While it is null, every entry submitted through EditsEnter closes the dialog with
    /// OK.
    /// </summary>
    private ITextValidator validator;

    /// <summary>
    /// Must be set whenever a validator is set. A failed validation without it throws
    /// ArgumentNullException.
    /// </summary>
    private ValidationFailureMessage validationFailureMessage;

    private KeyboardType keyboard;

    #endregion

    // INITIALIZATION ---------------------------------------------------------- //
    #region INITIALIZATION

    public TextDialog()
    {
      InitializeComponent();
    }

    public TextDialog(string message, string title)
    {
      InitializeComponent();

      if (!Touch)
      {
        // Without a touch screen, the End button and both keypads start hidden.
        buttonEnd.Visible = digits.Visible = this.letters.Visible = false;
      }

      textInputRights.Title = title;
      textInputRights.Message = message;

      // Digits is bound to the input by default. Letters stays hidden until Keyboard is set to
      // Alphanumeric.
      digits.Owner = textInputRights;
      letters.Visible = false;
    }

    public KeyboardType Keyboard
    {
      get { return keyboard; }
      set {
        // The setter shows one keypad and hides the other, whatever Touch is, and rebinds the
        // shown keypad's Owner to the input.
        keyboard = value;
        textInputRights.Keyboard = keyboard;
        if ( keyboard == KeyboardType.Alphanumeric ) {
          digits.Visible = false;
          letters.Visible = true;
          letters.Owner = textInputRights;
        } else {
          digits.Visible = true;
          letters.Visible = false;
          digits.Owner = textInputRights;
        }
      }
    }

    protected IEdit GetKeyboard()
    {
      // Any value other than Alphanumeric maps to the digit keypad.
      if ( keyboard == KeyboardType.Alphanumeric ) return letters;
      return digits;
    }

    /// <summary>
    /// This acts on the keypad that is active at the moment it is set, so set it after Keyboard.
    /// </summary>
    public bool ShowKeyboard { set { ((Control)GetKeyboard()).Visible = value; } }

    #endregion

    // IDsiposable - IMPLEMENTATION -------------------------------------------- //
    #region IDsiposable - IMPLEMENTATION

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

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// This method required for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
      this.textInputRights = new Albeno.Pos.UI.Controls.TextInput();
      this.digits = new Albeno.Pos.UI.Controls.Digits();
      this.letters = new Albeno.Pos.UI.Controls.Letters();
      this.messagePanel = new Albeno.Pos.UI.Controls.MessagePanel();
      this.SuspendLayout();
      // 
      // buttonEnd
      // 
      this.buttonEnd.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.buttonEnd.Location = new System.Drawing.Point(350, 0);
      this.buttonEnd.Name = "buttonEnd";
      this.buttonEnd.Ptr = 36;
      this.buttonEnd.Size = new System.Drawing.Size(100, 40);
      this.buttonEnd.TabIndex = 8;
      this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
      // 
      // textInputRights
      // 
      this.textInputRights.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.textInputRights.Location = new System.Drawing.Point(160, 180);
      this.textInputRights.Name = "textInputRights";
      this.textInputRights.Size = new System.Drawing.Size(480, 140);
      this.textInputRights.TabIndex = 9;
      this.textInputRights.EditsEnter += new System.EventHandler(this.passwordRights_EditsEnter);
      // 
      // digits
      // 
      this.digits.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.digits.Location = new System.Drawing.Point(280, 360);
      this.digits.Name = "digits";
      this.digits.Size = new System.Drawing.Size(240, 240);
      this.digits.TabIndex = 10;
      // 
      // letters
      // 
      this.letters.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.letters.Location = new System.Drawing.Point(10, 360);
      this.letters.Name = "digits";
      this.letters.Size = new System.Drawing.Size(780, 240);
      this.letters.TabIndex = 10;
      //
      // messagePanel
      //
      this.messagePanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
      this.messagePanel.Location = new System.Drawing.Point(280, 360);
      this.messagePanel.Name = "messagePanel";
      this.messagePanel.Size = new System.Drawing.Size(240, 205);
      this.messagePanel.TabIndex = 11;
      this.messagePanel.Visible = false;
      // 
      // TextDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(800, 600);
      this.Controls.Add(this.digits);
      this.Controls.Add(this.letters);
      this.Controls.Add(this.textInputRights);
      this.Controls.Add(this.buttonEnd);
      this.Controls.Add(this.messagePanel);
      this.Name = "TextDialog";
      this.WindowState = FormWindowState.Maximized;
      this.ResumeLayout(false);
    }

    #endregion

    #region LiFi

    private void buttonEnd_Clicked(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    public string DialogText { get { return textInputRights.Buffer; } }

    public string Message
    {
      get { return messagePanel.Text; }
      set {
        // A null value hides the panel. Any non-null text shows it.
        messagePanel.Visible = (value != null);
        messagePanel.Text = value;
      }
    }

    public ITextValidator Validator { get { return validator; } set { validator = value; } }

    public ValidationFailureMessage ValidationFailureMessage { get { return validationFailureMessage; } set { validationFailureMessage = value; } }

    private void passwordRights_EditsEnter(object sender, EventArgs e)
    {
      // Validate text if validator is present...
      if ((validator != null) && (!validator.Validate(textInputRights.Buffer))) {
        // After the message, a delete is sent to the active keypad and to the input. The dialog
        // stays open so the user can try again.
        if (validationFailureMessage == null) throw new ArgumentNullException("ValidationFailureMessage has not been set.");
        Albeno.Pos.UI.Forms.Message.Show(this, validationFailureMessage.Header, validationFailureMessage.Message, validationFailureMessage.Footer, textInputRights.Location);
        OnDelete();
        textInputRights.OnDelete();
      }
      else
      {
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    public void SetInputLengthRange(int minimal, int maximal)
    {
      // The values are passed straight through; the length limits are enforced by TextInput.
      textInputRights.MinimalLength = minimal;
      textInputRights.MaximalLength = maximal;
    }

    public bool UseDecimalNumber { set { textInputRights.UseDecimalNumber = value; } }

    public bool TopMostSet { set { TopMost = value; } }

    public bool Password { get { return textInputRights.Masked; } set { textInputRights.Masked = value; } }

    #endregion

    #region BASE's
    //
    // OVERRIDE'S & OVERLOAD'S ------------------------------------------------- //
    #region OVERRIDE'S & OVERLOAD'S

    public override void OnBuffer(string buffer)
    {
      // Whole packets of input are forwarded unchanged to the active keypad.
      GetKeyboard().OnPacket(buffer);
    }

    protected override bool OnDecimal()
    {
      GetKeyboard().OnDecimal();
      return (true);
    }

    protected override bool OnDelete()
    {
      GetKeyboard().OnDelete();
      return (true);
    }

    protected override bool OnDigit(char digit)
    {
      GetKeyboard().OnDigit(digit);
      return (true);
    }

    protected override bool OnLetter( char letter ) {
      // With the digit keypad, letters are dropped but still reported as handled.
      if ( keyboard != KeyboardType.Alphanumeric ) return true;
      GetKeyboard().OnLetter( letter );
      return true;
    }

    protected override bool OnEnter()
    {
      GetKeyboard().OnEnter();
      return (true);
    }

    protected override bool OnEscape()
    {
      // Escape behaves exactly like pressing the End button.
      buttonEnd_Clicked(null, null);
      return (true);
    }

    #endregion

    //
    // SYSTEM EVENT'S ---------------------------------------------------------- //
    #region SYSTEM EVENT'S

    public void ReaderReceived(object sender, ReaderEventArgs e)
    {
      string buffer = e.Buffer;
      // Every reader character goes through OnDigit, letters included. OnEnter follows, as if
      // Enter had been pressed.
      foreach (char @char in buffer)
      {
        OnDigit(@char);
      }
      OnEnter();
    }
    #endregion    
    #endregion

    #region IImpact Members

    /// <summary>
    /// This explicit implementation lets code that holds only IExtensionForm run the Form's own
    /// modal ShowDialog and read its result.
    /// </summary>
    DialogResult IExtensionForm.ShowDialog(IWin32Window owner)
    {
      return ShowDialog(owner);
    }

    DialogResult IExtensionForm.DialogResult
    {
      get { return DialogResult; }
    }

    #endregion
  }
}
