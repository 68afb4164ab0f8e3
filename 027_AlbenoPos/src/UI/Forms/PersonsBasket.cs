/*
 * Shows a partner line, a second text line and a basket, and on Ok opens a PaidsWebCredit dialog
 * to choose the payment. The extended constructor runs the basic one first. It can then replace
 * the Ptr values of the header and Ok button, and it stores the amount, the combine flag and the
 * payment submethods for that dialog. After the form closes, callers read Result and, when that is
 * Ok, IdPaymentType, TotalRemainder and TotalWebCredit. Escape cancels, and the N operator key
 * acts as Ok.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Forms
{
  internal class PersonsBasket : Base
  {
    private ThreeStateResultType result;

    private System.Windows.Forms.Label labelPartner;
    private Albeno.Pos.UI.Controls.Button buttonOk;
    private Albeno.Pos.UI.Controls.Button buttonEnd;
    private Albeno.Pos.UI.Controls.Header headerSearch;
    private System.Windows.Forms.Label labelPtr;
    private Albeno.Pos.UI.Controls.Baskets basketsBasket;
    private System.ComponentModel.Container components=null;



    /// <summary>
    /// Stays -1 until the payment dialog returns an id of 1 or more.
    /// </summary>
    private int idPaymentType = -1;
    private decimal totalAmount;
    private bool allowCombinePaymentWebCredit = true;
    private decimal totalRemainder, totalWebCredit;
    private System.Collections.Generic.IList<Albeno.Pos.PaymentSubmethod> pmdList 
        = new System.Collections.Generic.List<Albeno.Pos.PaymentSubmethod>();
    
    public PersonsBasket(string partner, string ptr,Albeno.Pos.Basket basket)
    {
      InitializeComponent();

      labelPartner.Text=partner;
      labelPartner.ForeColor=Albeno.Pos.UI.Graphics.Colors.Red;
      labelPartner.BackColor=Albeno.Pos.UI.Graphics.Colors.Orange;
      labelPtr.Text=ptr;
      labelPtr.ForeColor=Albeno.Pos.UI.Graphics.Colors.Black;
      labelPtr.BackColor=Albeno.Pos.UI.Graphics.Colors.Orange;

      basketsBasket.Basket=basket;
    }
    private void InitializeComponent()
    {
        this.basketsBasket = new Albeno.Pos.UI.Controls.Baskets();
        this.labelPtr = new System.Windows.Forms.Label();
        this.labelPartner = new System.Windows.Forms.Label();
        this.buttonOk = new Albeno.Pos.UI.Controls.Button();
        this.buttonEnd = new Albeno.Pos.UI.Controls.Button();
        this.headerSearch = new Albeno.Pos.UI.Controls.Header();
        this.SuspendLayout();
        // 
        // basketsBasket
        // 
        this.basketsBasket.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.basketsBasket.Location = new System.Drawing.Point(0, 80);
        this.basketsBasket.Name = "basketsBasket";
        this.basketsBasket.Size = new System.Drawing.Size(800, 520);
        this.basketsBasket.TabIndex = 19;
        // 
        // labelPtr
        // 
        this.labelPtr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.labelPtr.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
        this.labelPtr.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.labelPtr.ForeColor = System.Drawing.Color.Black;
        this.labelPtr.Location = new System.Drawing.Point(0, 60);
        this.labelPtr.Name = "labelPtr";
        this.labelPtr.Size = new System.Drawing.Size(800, 20);
        this.labelPtr.TabIndex = 18;
        this.labelPtr.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // labelPartner
        // 
        this.labelPartner.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.labelPartner.BackColor = System.Drawing.Color.FromArgb(195, 194, 184);
        this.labelPartner.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.labelPartner.ForeColor = System.Drawing.Color.White;
        this.labelPartner.Location = new System.Drawing.Point(0, 40);
        this.labelPartner.Name = "labelPartner";
        this.labelPartner.Size = new System.Drawing.Size(800, 20);
        this.labelPartner.TabIndex = 17;
        this.labelPartner.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // buttonOk
        // 
        this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.buttonOk.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        this.buttonOk.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.buttonOk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.buttonOk.Location = new System.Drawing.Point(700, 0);
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.buttonOk.Ptr = 146;
        this.buttonOk.Size = new System.Drawing.Size(100, 40);
        this.buttonOk.TabIndex = 16;
        this.buttonOk.Clicked += new System.EventHandler(this.buttonOk_Clicked);
        // 
        // buttonEnd
        // 
        this.buttonEnd.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        this.buttonEnd.BorderColor = System.Drawing.Color.FromArgb(138, 136, 130);
        this.buttonEnd.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
        this.buttonEnd.Location = new System.Drawing.Point(0, 0);
        this.buttonEnd.Name = "buttonEnd";
        this.buttonEnd.PressedColor = System.Drawing.Color.FromArgb(255, 198, 107);
        this.buttonEnd.Ptr = 36;
        this.buttonEnd.Size = new System.Drawing.Size(100, 40);
        this.buttonEnd.TabIndex = 15;
        this.buttonEnd.Clicked += new System.EventHandler(this.buttonEnd_Clicked);
        // 
        // headerSearch
        // 
        this.headerSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.headerSearch.Location = new System.Drawing.Point(0, 0);
        this.headerSearch.Name = "headerSearch";
        this.headerSearch.Ptr = 154;
        this.headerSearch.Size = new System.Drawing.Size(800, 40);
        this.headerSearch.TabIndex = 14;
        // 
        // PersonsBasket
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
        this.ClientSize = new System.Drawing.Size(800, 600);
        this.Controls.Add(this.basketsBasket);
        this.Controls.Add(this.labelPtr);
        this.Controls.Add(this.labelPartner);
        this.Controls.Add(this.buttonOk);
        this.Controls.Add(this.buttonEnd);
        this.Controls.Add(this.headerSearch);
        this.Name = "PersonsBasket";
        this.ResumeLayout(false);

    }

    /// <param name="headerId">id headera, ukoliko se zeli promijeniti koja ce se poruka pojaviti u headeru</param>
    /// <param name="buttonOkId">id buttona Ok, ukoliko se zeli promijeniti sto on treba raditi</param>
    /// <param name="paymentMethodDictionary">Metoda placanja</param>
    /// <param name="TotalAmount">Ukupna iznos uplate kupca</param>
    public PersonsBasket(string partner, string ptr,Albeno.Pos.Basket basket,int headerId,int buttonOkId,PaymentMethod paymentMethodDictionary, decimal TotalAmount, bool allowCombinePaymentWebCredit)
           : this(partner,ptr,basket)
    {
      // Ids of zero or less keep the designer values, 154 for the header and 146 for the button.
      if(headerId>0)
      {
        this.headerSearch.Ptr=headerId;
      }
      if(buttonOkId>0)
      {
        this.buttonOk.Ptr=buttonOkId;
      }
      
      this.totalAmount = TotalAmount;
      this.allowCombinePaymentWebCredit = allowCombinePaymentWebCredit;

      // Adds each submethod to pmdList, which is passed to the payment dialog on Ok.
      foreach (Albeno.Pos.PaymentSubmethod PaymentSubmethod in paymentMethodDictionary.PaymentSubethods)
      {
          this.pmdList.Add(PaymentSubmethod);
      }
        }

    private void buttonEnd_Clicked(object sender, System.EventArgs e)
    {
      result=ThreeStateResultType.Cancel;
      Close();
    }

    private void buttonOk_Clicked(object sender, System.EventArgs e)
    {
        // The dialog is modal, so its outcome is read only after ShowDialog returns.
        PaidsWebCredit webCreditPaid = new PaidsWebCredit(totalAmount, true, 12, pmdList, allowCombinePaymentWebCredit);
      webCreditPaid.ShowDialog(this);
      // An id below 1 means no payment was chosen. The form then closes as Cancel, and the payment
      // fields keep their earlier values.
      if(webCreditPaid.IdPaymentType < 1)
      {
            result = ThreeStateResultType.Cancel;
        }
        else
        {
            this.idPaymentType = webCreditPaid.IdPaymentType;
            this.totalRemainder = webCreditPaid.TotalRemainder;
            this.totalWebCredit = webCreditPaid.TotalWebCredit;
            result = ThreeStateResultType.Ok;
        }

      // Closes in both branches, so pressing Ok always ends this form.
      Close();
    }    
    protected override void Dispose(bool disposing)
    {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
    }

    protected override bool OnArrow(Keys keys)
    {
      basketsBasket.OnArrow(keys);
      return(true);
    }

    protected override bool OnEscape()
    {
      buttonEnd_Clicked(null, null);
      return(true);
    }

    /// <summary>
    /// Only N is handled; other operator keys do nothing here but still return true.
    /// </summary>
    protected override bool OnOperator(Keys keys)
    {
      switch(keys)
      {
        case Keys.N:
        {
          buttonOk_Clicked(null, null);
          break;
        }
      }
      return(true);
    }

    /// <summary>
    /// Set to Cancel by End, Escape or a declined payment, and to Ok only after a payment id of 1
    /// or more was chosen.
    /// </summary>
    public ThreeStateResultType Result
    {
      get
      {
        return(result);
      }
    }

    public int IdPaymentType
    {
        get
        {
            return (idPaymentType);
        }
    }


    public decimal TotalRemainder
    {
        get
        {
            return (totalRemainder);
        }
    }

    public decimal TotalWebCredit
    {
        get
        {
            return (totalWebCredit);
        }
    }

  }
}
