/*
 * Runs the cashier logon from the start page, and guards the item count typed into the prompt.
 * passwordStart_EditsEnter works in a fixed order: an optional automatic update, fiscal journal
 * upkeep, host logon and EFT terminal login. It then sets up per-user loyalty, fiscal, device and
 * button state, checks the session and deposit, and finally replays any receipt left for recovery.
 * Many checks show a message and return, so later setup runs only after earlier checks pass. The
 * touch keypad and receipt list are hidden or disabled while it runs and restored at the end and
 * on several early exits. promptMaster_CountCancel asks for a permit when an entered count goes
 * over the point's configured count.
 */
#region Using...
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Web.Services;
using System.Windows.Forms;
using Albeno.Displays.Ocd.Client;
using Albeno.Displays.Svd;
using Albeno.Displays.Svd.Client;
using Albeno.Pos.Automatic;
using Albeno.Pos.ClientProtocol;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Discounts.AutomaticFidelity;
using Albeno.Pos.Discounts.DiscountTradeItem;
using Albeno.Pos.Discounts.DiscountVoucher;
using Albeno.Pos.Documents.Advance;
using Albeno.Pos.Documents.Advance.Global;
using Albeno.Pos.Documents.ExchangeItems;
using Albeno.Pos.Documents.ExchangeReceipt;
using Albeno.Pos.Documents.GopyGifts;
using Albeno.Pos.Documents.ItemList;
using Albeno.Pos.Documents.Pharmacy;
using Albeno.Pos.Documents.PriceList;
using Albeno.Pos.Exceptions;
using Albeno.Pos.Hosts;
using Albeno.Pos.Hosts.Upload;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.LoyaltyWeb.Api.Helpers;
using Albeno.Pos.SCO;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Forms;
using Albeno.SeniorCardAPI;
using ESIR_API.Fiscals;
using ESIR_API.Hosts;
using LoyaltyCardImplementation;
using Newtonsoft.Json;
using TelmeTec;
using VR_API;
using Albeno.Pos.Discounts.AutomaticFidelity.Builders;
using Albeno.Pos.Discounts.AutomaticFidelity.Substracts;
using Albeno.Pos.Discounts.AutomaticFidelity.Validators;
using Albeno.Pos.Discounts.AutomaticFidelity.Card;
using Albeno.Pos.Discounts.AutomaticFidelity.Helper;
using Albeno.Pos.Discounts.DiscountTradeItem.Markings;
using Albeno.Pos.Documents.PriceList.Client;
using Albeno.Pos.Documents.PriceList.Server;
using Albeno.Pos.Documents.ItemList.Client;
using Albeno.Pos.Documents.ItemList.Server;
using Albeno.Pos.Documents.Pharmacy.Client;
using Albeno.Pos.Documents.Pharmacy.Server;
using Albeno.Pos.Documents.ExchangeReceipt.Client;
using Albeno.Pos.Documents.ExchangeReceipt.Server;
using Albeno.Pos.Documents.ExchangeItems.Client;
using Albeno.Pos.Documents.ExchangeItems.Server;
using Albeno.Pos.Documents.Knez.Module.Client.UserControl;
using Albeno.Pos.UI.DiscountForced;
using Albeno.Pos.Documents.ImportDocument;
using Albeno.Hubie.Api;
using Albeno.Hubie.Api.Validator;
using ESIR_API;
using Albeno.Pos.Documents.GopyGifts.Client;
using Albeno.Pos.Documents.NOE.Client;
using Albeno.Pos.UtilityBillPayment;
using Albeno.Pos.UI.Controls.ShortcutsFactoryPOS;
using Albeno.Pos.AdministrativeBan.Api;
using System.ServiceProcess;
using Albeno.Pos.Logging.OnlineUpdateLog;
using Albeno.Pos.UI.Documents;
using Albeno.Pos.UI.Documents.Dialog;
using Albeno.Pos.Configuration.InternalCardConfiguration;
using Albeno.Pos.Displays.Ocd;
#endregion

namespace Albeno.Pos.UI.Forms
{
  internal partial class Master : Base, IManualBillDiscountPerformer, Discounts.IDiscountReporter, Discounts.IDiscountPointItemsExtension, Discounts.IGetCountDiscountPerformer, Discounts.IGetBufferDiscountPerformer
  {
    #region Events...
    /// <summary>
    /// Handles Enter on the start page's edits and carries the whole logon sequence; every state it
    /// sets (validators, factories, button visibility, receipt number) is rebuilt on each
    /// successful logon, so a second logon replaces what the first created.
    /// </summary>
    private void passwordStart_EditsEnter(object sender, EventArgs e)
    {
      var epAutomaticPosUpdate = new EpAutomaticPosUpdate(host, posConfiguration, company.DepartmentId);
      // The automatic update is skipped on self-checkout (JE_SCO). When the update check returns
      // false the form is closed and the rest of this call is skipped.
      if (!Albeno.Pos.SCO.Configuration.JE_SCO && !epAutomaticPosUpdate.AutomaticUpdate(this))
      {
        Close();
        return;
      }

      // Journal upkeep runs only for a TmSrb fiscal device and only when the user is not returning
      // from a break, so a break logon skips the slow wait. Sync errors are shown but do not stop
      // the logon.
      if ((fiscal is Devices.TmSrb) && !Albeno.Pos.Hosts.Host.UserOnBreak)
      {
        var wait = Wait.Show("OPTIMIZACIJA BAZE PODATAKA U TOKU...MOŽE POTRAJATI NEKOLIKO MINUTA" + Environment.NewLine + Environment.NewLine + "NEMOJTE GASITI KASU/RAČUNAR !!!");
        // The wait window stays up for the whole ClearJournal call and is closed only after it
        // returns; the argument 30 is passed as is.
        serverEsir.ClearJournal(30);
        wait.Close();

        var errors = new EsirLogSynchronization(serverEsir).SynchronizeAll();
        if (errors != null)
        {
          MessageAlert.Show(this, errors.Message);
        }
      }

      // The touch keypad is hidden during logon so no input arrives while the host call runs;
      // several exits below make it visible again before returning.
      if (Base.Touch)
      {
        holderStart.Visible = digitsStart.Visible = false;
      }
      // wait1 is reused for later waits (payment request, EFT login), each time replaced by a new
      // Wait.Show result before being closed.
      var wait1 = Wait.Show(UI.Strings.List[11], textInputStart.Location);

      // OldSessionLocals runs before Logon, and the logon uses the manager's TextInputStartBuffer
      // rather than textInputStart.Buffer directly, so whatever the manager leaves in that buffer
      // is what is sent.
      Devices.OldSessionManager oldSessionManager = new Devices.OldSessionManager(host, textInputStart.Buffer);
      oldSessionManager.OldSessionLocals(this);

      // The sector argument is taken from Kpos2 when it exists, otherwise 0 is sent.
      var errorsLogon = host.Logon(oldSessionManager.TextInputStartBuffer, host.Kpos2 == null ? 0 : host.Kpos2.Sector);

      // OnLogon is called whether or not the logon succeeded; errors are handled only after it.
      receiptsMaster.OnLogon();

      wait1.Close();
      if (errorsLogon != null)
      {
        // Only error Ptr 571 with a server present triggers an extra RequestSingle(8) call under
        // its own wait window; the window is hidden early if the request returns false. The error
        // message below is shown in every failure case, including this one.
        if (errorsLogon.Ptr == 571 && host.Server != null)
        {
          wait1 = Wait.Show(UI.Strings.List[107], textInputStart.Location);
          var payment = new RequestOnDemandFactory().Create(host, agentIp);
          if (!payment.RequestSingle(8))
          {
            wait1.Hide();
          }

          wait1.Close();
        }
        Message.Show(this, UI.Strings.List[0], UI.Strings.List[17], errorsLogon.Message, textInputStart.Location);

        if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
        // After a failed logon the start screen is restored the same way as at the end of a
        // successful one: the receipt list is enabled only off self-checkout with layout value 1,
        // and the idle manager is restarted.
        receiptsMaster.Enabled = ((!Albeno.Pos.SCO.Configuration.JE_SCO) && (host.StaticItems.GetInteger(StaticItemType.ModelButtonReceiptListLayout) == 1));
        receiptsMaster.OnAutoFillAdjustScrollToShowSelected();
        IdleManagerContext.Current.Start();
        return;
      }

      try
      {
        // For SuperCard and GarraNor sectors, the internal card configuration and the host's card
        // reader are dropped. This keeps internal card handling from competing with those loyalty
        // schemes. Any exception here is swallowed and logon continues.
        if (host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == Hosts.LoyaltyCardType.GarraNor)
        {
          if (posConfiguration.InternalCards != null)
          {
            posConfiguration.InternalCards = null;
            host.Carder = null;
          }
        }
      }
      catch
      {
        // ignored
      }

      // Captured before the EFT block because UserOnBreak is reset to false further down; the
      // saved value picks an empty wait text for break logons.
      bool userOnBreak = Albeno.Pos.Hosts.Host.UserOnBreak;
      // The EFT login is attempted only when a terminal object exists and the sector has an
      // EftPayment setup; a user without an EftCashier, or a setup lacking the Amount or Currency
      // tag, stops the logon with a message.
      if ((posTerminal != null) && (host.User.Point.Sector.EftPayment != null))
      {
        if (host.User.EftCashier == null)
        {
          Message.Show(this, UI.Strings.List[0], UI.Strings.List[484], null, textInputStart.Location);
          if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
          return;
        }

        if (host.User.Point.Sector.EftPayment.Tags.Find(TagIdentificator.Amount) == null || host.User.Point.Sector.EftPayment.Tags.Find(TagIdentificator.Currency) == null)
        {
          Message.Show(this, UI.Strings.List[0], UI.Strings.List[487], null, textInputStart.Location);
          if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
          return;
        }

        // 834176 >> EftLoginRepeat <<
        if (host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat) != 0)
        {
          // Applied only when the static item is non-zero; with 0 the terminal keeps whatever
          // LoginRepeat it already has.
          posTerminal.LoginRepeat = Convert.ToInt32(host.User.Point.StaticItems.GetInteger(StaticItemType.EftLoginRepeat));
        }

        wait1 = Wait.Show(userOnBreak ? "" : UI.Strings.List[469], textInputStart.Location);
        try
        {
          // A PosTerminalException does not stop the logon: the terminal is disconnected and
          // posTerminal set to null, so the later PosTerminalValidator and button visibility steps
          // see no terminal. The wait window is closed in every case by finally.
          posTerminal.Login(host.User.EftCashier.CashierId, host.User.EftCashier.Password);
        }
        catch (Albeno.Pos.Devices.PosTerminalException)
        {
          Message.Show(this, UI.Strings.List[0], UI.Strings.List[469], UI.Strings.List[485], textInputStart.Location);
          posTerminal.Disconnect();
          posTerminal = null;
        }
        finally
        {
          wait1.Close();
        }
      }
      // Reached only when the EFT checks above did not return, so an early EFT exit leaves
      // UserOnBreak unchanged.
      Albeno.Pos.Hosts.Host.UserOnBreak = false;
      buttonLayoutHelper.SetLabelAlertFrame(pageStart, ClientSize, textInputStart, false);

      // The validator is chosen by the sector's LoyaltyCard type and must exist before the
      // deactivation call and the redeem offer factory below, both of which use it.
      loyaltyCardValidator = new LoyaltyCardValidatorFactory(this, host, posConfiguration.Printer, fiscal.OnLineFiscalization, shortcutsMaster).Create(host.User.Point.Sector.LoyaltyCard);

      DraftModifierManager.Initialization(host);

      // Clears the previous card server result and deactivates receipt modifiers and any loyalty
      // response, so nothing from an earlier session carries into this one.
      cardsServerResult = null;
      receiptModifiersManager.Deactivate();
      loyaltyCardValidator.DeactivateLoyaltyCardResponse();
      ILoyaltySuperCardRedeemOffer = LoyaltyRedeemOfferFactory.Create(host.User.Point.Sector.LoyaltyCard, this, host, loyaltyCardValidator);
      // The next receipt number is fetched from the server only when the point's receipt counter
      // is 1. It is kept only when above 1: a server value of 57 sets Receipt to 57, while 0 or 1
      // leaves it at 1. A server error stops the logon.
      if (host.Server != null && host.User.Point.Receipt == 1)
      {
        long receipt = 0L;

        errorsLogon = host.Server.ReceiptNext((int)host.User.Point.Sector.Unit.Ptr, (int)host.User.Point.Sector.Ptr, host.PosNumber, ref receipt);
        if (errorsLogon != null)
        {
          Message.Show(this, UI.Strings.List[0], UI.Strings.List[374], errorsLogon.Message, textInputStart.Location);
          if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
          return;
        }

        if (receipt > 1L) host.User.Point.Receipt = receipt;
      }

      // With PaidPartner set on the fiscal device and a partner on the sector, the partner's
      // fiscal payment type becomes PaymentType.Partner.
      if (fiscal.PaidPartner && host.User.Point.Sector.Partner != null) host.User.Point.Sector.Partner.Fiscal = PaymentType.Partner;
      // A failed scale check returns without restoring the touch keypad, unlike most other exits.
      if (!CheckCheckoutScaleSetup()) return;

      fiscal.UseDiscount = host.User.Point.UseDiscountOnPrinter;
      // The integer static item is cast straight to the FiscalItemDiscountDisplay enum, so its
      // stored value must match an enum member.
      fiscal.FiscalItemDiscountDisplay = (FiscalItemDiscountDisplay)host.User.Point.StaticItems.GetInteger(StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG);
      fiscal.Display(UI.Strings.List[116]);
      secondaryDisplay.Display(UI.Strings.List[116],string.Empty,string.Empty,string.Empty,string.Empty,string.Empty, string.Empty);

      receiptsMaster.User = host.User;
      groupsMaster.List = host.User.Groups;

      // The drawer button is enabled either by the Drawer right or by authorization mode 2, which
      // presumably defers the check to the moment of opening.
      buttonDrawer.Enabled = host.User.Rights.Contains(Right.Drawer) || host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 2;
      buttonsController.GetButton(AdditionalButtonType.Drawer).Enabled = buttonLayoutHelper.SetAdditionalButtonEnabled(AdditionalButtonType.Drawer);
      buttonsController.GetButton(AdditionalButtonType.Deposit).Enabled = host.User.Rights.Contains(Right.Deposit);
      buttonSearchTradeItems.Enabled = !host.User.Point.DisableTradeItemsSearch;
      buttonsController.GetButton(AdditionalButtonType.SearchTradeItems).Enabled = buttonLayoutHelper.SetAdditionalButtonEnabled(AdditionalButtonType.SearchTradeItems);

      buttonsController.GetButton(AdditionalButtonType.LoyaltyPromoCoupon).Visible = host.User.Point.UseLoyalty;
      // Coupons show when there is no Wpos or Wpos allows coupons, and in both cases only if the
      // point uses barcode coupons.
      buttonsController.GetButton(AdditionalButtonType.Coupons).Visible = ((host.Wpos == null) || (host.Wpos.AllowCoupons)) && host.User.Point.UseBarcodeCoupons;
      buttonsController.GetButton(AdditionalButtonType.ExternalLoyalty).Visible = !string.IsNullOrEmpty(host.User.Point.StaticItems.GetString(StaticItemType.ExternalLoyaltyText));

      quantityControler = new QuantityControlerFactory().Create(host.User.Point.StaticItems.GetInteger(StaticItemType.ControlDecimalCountOnItems), this);

      ClerkAnalytics = ClerkAnalyticsFactory.Create(host);

      packaging = PackagingFactory.Create(host, this);

      // The prompt's maximum length and lower-case permission come from the special-character list
      // configured for the point, so both follow that static item.
      specials = new Albeno.Pos.UI.Controls.PromptOnSpecialFactory().Create(new Albeno.Pos.UI.Controls.PromptOnSpecialList(host.User.Point.StaticItems.GetString(StaticItemType.SpecialCharactersOnPrompt)), digitsMaster);
      promptMaster.MaximalLength = specials.MaximalLength;
      AllowLetterLowerCase = specials.AllowLetterLowerCase;

      flagCashAccount = new ReceiptCopyOutput(host, posConfiguration);
      VReceiptConfiguration = VReceiptConfigurationFactory.Create(host, posConfiguration, this);
      printViaServiceConfiguration = new PrintViaServiceConfiguration(posConfiguration, host);
      promptMaster.Initialize(host);
      logOnPos = new LogOnPosFactory().CreateMLP(host);
      // The fiscal writer manager is always created with FiscalWriterType.None here.
      fiscalWriterManager = new Devices.FiscalWriterManagerFactory().Create(Devices.FiscalWriterType.None, fiscal, host, posConfiguration);

      // A failing session check shows its message and ends the logon. When the error does not
      // allow a reset and the EndSession button is enabled, the session-off handler is called with
      // null sender and args, so that handler must not rely on them.
      oldSessionCheck = new Devices.OldSessionCheck(host);
      var checkErrors = oldSessionCheck.Validate();
      promptMasterBufferValidator = new PromptMasterBufferValidator(host);

      if (checkErrors != null)
      {
        MessageAlert.Show(this, checkErrors.Message);
        
        if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
        if (!checkErrors.Reset)
        {
          if (buttonsController.GetButton(AdditionalButtonType.EndSession).Enabled)
          {
            buttonSessoff_Clicked(null, null);
          }
        }

        return;
      }

      // Deposit initialization can veto the logon; in that case the keypad is restored and setup
      // stops.
      if (!Devices.InitializeDepozitInFactory.Allow(host, fiscal, this))
      {
        if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;
        return;
      }
      


      // Back and BackSplit visibility depends on the fiscal device allowing backs and on the
      // sector's Back value. Tag is set from the chained assignment, so it holds the same boolean
      // as Visible. Values 1 and 2 show only Back, 3 also shows BackSplit when the user has that
      // right, and any other value hides both.
      if (fiscal.FlagBacks)
      {
        switch (host.User.Point.Sector.Back)
        {
          case 1:
            {
              buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
              buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
              break;
            }

          case 2:
            {
              buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
              buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
              break;
            }

          case 3:
            {
              buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;
              buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = host.User.Rights.Contains(Right.BackSplit);
              break;
            }

          default:
            {
              buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;
              buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
              break;
            }
        }
      }
      else
      {
        buttonsController.GetButton(AdditionalButtonType.Back).Tag = buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;
        buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag = buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
      }

      if (host.Kpos2 == null)
      {
        // With no Kpos2, one condition (partner on sector, server present, Partner right) sets the
        // Partner and Invoice buttons and the partner field together; with Kpos2 present all three
        // keep their previous values.
        partner = buttonsController.GetButton(AdditionalButtonType.Partner).Visible = buttonsController.GetButton(AdditionalButtonType.Invoice).Visible = (host.User.Point.Sector.Partner != null) && (host.Server != null) && host.User.Rights.Contains(Right.Partner);
      }

      buttonsController.GetButton(AdditionalButtonType.Document).Visible = host.User.Point.Sector.UseGenericDocumentsImport;
      buttonsController.GetButton(AdditionalButtonType.CashAccount).Visible = printViaServiceConfiguration.VisibleCashAccountButton(flagCashAccount);

      // For service printing modes "1" or "2" a missing Winservice setup or empty Iphost only
      // produces a warning; the logon continues.
      if (host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "1" || host.User.Point.StaticItems.GetString(StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
      {
        if (posConfiguration.Winservice == null || posConfiguration.Winservice.Iphost == "")
        {
          Message.Show(this, UI.Strings.List[0], UI.Strings.List[2], UI.Strings.List[582], textInputStart.Location);
        }
      }


      // The assignment inside the condition sets the Card button's visibility and tests it at
      // once; the carder's caller context (language, point, sector, unit, year) is filled only
      // when the button became visible.
      if (buttonsController.GetButton(AdditionalButtonType.Card).Visible = (host.Carder != null) && (host.User.Point.Sector.UserCards != null))
      {
        buttonsController.GetButton(AdditionalButtonType.Card).Enabled = true;

        host.Carder.Caller.Lang = host.User.Point.Sector.Unit.Lang;
        host.Carder.Caller.Point = host.PosNumber;
        host.Carder.Caller.Sector = (int)host.User.Point.Sector.Ptr;
        host.Carder.Caller.Unit = (int)host.User.Point.Sector.Unit.Ptr;
        host.Carder.Caller.Year = host.User.Point.Sector.Unit.Year;
      }

      // Cancelling the card form after logon exits the whole application rather than returning to
      // the start page.
      if (LoginValidatorDialogResult.ShowCardForm(this, textInputStart.Location.Y + textInputStart.Height, fiscal) == DialogResult.Cancel)
      {
        Application.Exit();
        return;
      }

      Ptr = 1;
      rightDelete = host.User.Rights.Contains(Right.Delete);
      rightHolds = host.User.Rights.Contains(Right.Holds);
      rightForcedDiscountItems = host.User.Rights.Contains(Right.DiscountForced);

      // From here the start page is sent behind the main page; receipt modifiers at both global
      // and receipt level are reset before new receipt state is built.
      pageStart.SendToBack();
      ResetGlobalReceiptModifiers();
      ResetReceiptModifiers();
      giftCardExceptionalItemsOnReceipt = ExceptionalItemsOnReceiptFactory.Create(host, ExceptionalItemsOnReceiptType.GiftCardItem);
      loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier(host);
      // The loyalty button is shown and enabled together from one flag, and its Ptr is taken from
      // the same modifier.
      buttonLoyalty.Visible = loyaltyButtonChoiceModifier.ButtonVisible;
      buttonLoyalty.Enabled = loyaltyButtonChoiceModifier.ButtonVisible;
      buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;

      cardInfoStartLife = StartLifeManageFactory.Create(host, shortcutsMaster);
      draftPropertyItems = new DraftPropertyItemsReceiptsStatisticsBuild(host);
      // The external app manager gets this form's window Handle, which forces the handle to exist
      // at this point.
      externalAppSetup = new SCO.ExternalAppManager().Create(this.Handle, host.User.Point.StaticItems.GetString(StaticItemType.EnableExternalAppInvoke));

      buttonsController.GetButton(AdditionalButtonType.ActivateLoyaltyCard).Visible = (posConfiguration.InternalCards != null) && (host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 2);
      // Depends on discountForcedParametersCollection already being loaded; null or empty hides
      // the button.
      buttonsController.GetButton(AdditionalButtonType.ForcedDiscountItems).Visible = (discountForcedParametersCollection != null) && (discountForcedParametersCollection.Count > 0);
      buttonsController.GetButton(AdditionalButtonType.FiscalPrintImportedDocuments).Visible = host.User.Point.StaticItems.GetString(StaticItemType.EnableFiscalPrintImportedDocuments) != String.Empty;
      buttonsController.GetButton(AdditionalButtonType.EnableReplenish).Visible = host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableReplenish);
      // EnableSelfScan selects the scan buttons: 1 shows only SelfScan, 2 only MScan, 3 both, any
      // other value neither.
      buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == 1 || host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == 3;
      buttonsController.GetButton(AdditionalButtonType.EnableMScan).Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == 2 || host.User.Point.StaticItems.GetInteger(StaticItemType.EnableSelfScan) == 3;
      buttonsController.GetButton(AdditionalButtonType.EnableUBP).Visible = host.User.Point.StaticItems.GetString(StaticItemType.EnableUtilityBillPayment) != String.Empty;
      buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EmbassiesNonFiscalReceipt) > 0;
      buttonsController.GetButton(AdditionalButtonType.EnableGiftCard).Visible = giftCardExceptionalItemsOnReceipt.Id > 0;
      buttonsController.GetButton(AdditionalButtonType.AdministrativeBan).Visible = host.User.Point.Sector.PaymentMethodsAddministrativeBan.Use;
      buttonsController.GetButton(AdditionalButtonType.ExportItemsToDocument).Visible = host.User.Point.Sector.ExportDocumentAlphaCodesItems2Doc.Count > 0;
      buttonsController.GetButton(AdditionalButtonType.OnLineVoucherStatusChange).Visible = host.User.Point.AllowOnLineVoucherStatusRevert;
      buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz) > 0;
      // FiscalAdvance shows only with a TmSrb device and when DisableAdvanceFiscalization is not
      // 1.
      buttonsController.GetButton(AdditionalButtonType.FiscalAdvance).Visible = (fiscal is Devices.TmSrb) && host.User.Point.StaticItems.GetInteger(StaticItemType.DisableAdvanceFiscalization) != 1;
      buttonsController.GetButton(AdditionalButtonType.PosTerminalLastTransaction).Visible = new Albeno.Pos.Devices.PosTerminalValidator(posTerminal).PosTerminalManagerAllow();

      buttonsController.GetButton(AdditionalButtonType.ExternalAppClient).Visible = externalAppSetup.Activated();
      buttonsController.GetButton(AdditionalButtonType.ExternalAppClient).Ptr = externalAppSetup.IdButton;

      buttonsController.GetButton(AdditionalButtonType.GiftVoucher).Visible = host.DepositPaymentGift.Count > 0;

      buttonsController.GetButton(AdditionalButtonType.PosTerminalArchive).Visible = host.User.Point.StaticItems.GetBoolean(StaticItemType.EnablePosTerminalArchive);

      buttonSearchCovers.Enabled = packaging.ButtonSearchCoversEnabled;

      // Layout visibility is applied after all individual flags above are set, then EndInitialize
      // closes the layout pass; Cover enablement is set after that.
      buttonLayoutHelper.SetButtonVisibility(buttonsController, posTerminal, this, buttonAdditional);

      buttonLayoutHelper.EndInitialize();

      buttonsController.GetButton(AdditionalButtonType.Cover).Enabled = buttonLayoutHelper.SetButtonEnabledValue(packaging.ButtonSearchCoversEnabled);

      Albeno.Pos.SCO.Configuration.SetValueReceiptRecovery(host.User.Point.StaticItems.GetBoolean(StaticItemType.DisableReceiptRecovery));

      // The recovery data is processed only when the call returns a DataSet. Table 0 row 0 carries
      // a value for the message header and the club card in column 1. Table 1 carries the items,
      // with the barcode in column 0, a signed value in column 1 and a short pair index in column
      // 2. Table 2 carries coupon codes in column 0.
      var data = Albeno.Pos.Hosts.Host.ReceiptRecover(0,string.Empty, string.Empty, string.Empty, 0,4, host.ConnectionString, -1);

      if (data is DataSet)
      {
        try
        {
          string errorMessage = string.Empty;
          string logReceiptRecover = string.Empty;
          string mlpReceiptRecover = string.Empty;
          string clubCardFidelity = string.Empty;
          decimal totalValue = 0;

          DataSet dataSet = (DataSet)data;


          // Recovery runs only when there are items; a card or coupons without items are ignored.
          if (dataSet.Tables[1].Rows.Count > 0)
          {
            errorMessage = Strings.List[641].ToUpper() + "\n\n" + Strings.List[642].ToUpper() + dataSet.Tables[0].Rows[0][0].ToString() + "\n\n\n";

            clubCardFidelity = String.Empty;
            mlpReceiptRecover = string.Empty;
            totalValue = 0;


            logOnPos.ActionLog("[OPORAVAK RACUNA]", 0, ILogOnPosType.MLP_RECEIPT_RECOVER);

            if (dataSet.Tables[0].Rows.Count > 0)
              clubCardFidelity = dataSet.Tables[0].Rows[0][1].ToString();

            // The receipt recovery log is switched off while items are replayed so the replay is
            // not logged again. It is switched back on after the loop and also in the catch block.
            receiptsMaster.SetAllowReceiptRecoverLog(false);
            foreach (DataRow tradeItem in dataSet.Tables[1].Rows)
            {
              totalValue = decimal.Parse(tradeItem[1].ToString());
              
              // AddItemSCO looks the barcode up and fills the item detail fields; an empty return
              // means success, and any text is treated as the error shown for that row.
              returnValue = AddItemSCO(tradeItem[0].ToString(), totalValue, 
                                       out ItemDetails, 
                                       out getItemsDetailsResponceData, 
                                       out recordgetItemDetails, out receiptItemgetItemDetails);
              if (returnValue.Length == 0)
              {
                // A negative value is a removal. With a pair index of 0 or more, the receipt item
                // at that index is deleted and modifiers reversed; with -1, VoidItemRecover
                // handles it by barcode.
                if (totalValue < 0)
                {
                  if ((short)tradeItem[2] > -1)
                  {
                    ReceiptItem receiptSCO = receiptsMaster.Receipt.Items[(short)tradeItem[2]];
                    this.Refresh();

                    mlpReceiptRecover = receiptsMaster.Delete(host.User.Ptr, receiptSCO, true);

                    receiptModifiersManager.Reverse();
                  }
                  else
                  {
                    mlpReceiptRecover = VoidItemRecover(tradeItem[0].ToString(), totalValue.ToString(), recordgetItemDetails, receiptItemgetItemDetails);
                  }
                }
                else {
                  // Zero or positive values are inserted with their absolute value and the row's
                  // pair index, and the pair index is also stored on the item details afterwards.
                  mlpReceiptRecover = InsertItemSCO(Math.Abs((decimal)totalValue), recordgetItemDetails, receiptItemgetItemDetails, (short)tradeItem[2]);
                  receiptItemgetItemDetails.Pair = (short)tradeItem[2];
                }
              }
              else
              {
                mlpReceiptRecover = returnValue;
              }

              // A failing row only shows a message with its barcode; the loop goes on with the
              // next row.
              if (mlpReceiptRecover.Length > 0)
              {
                Message.Show(this, UI.Strings.List[0], mlpReceiptRecover, "Barcode: " + tradeItem[0].ToString(), textInputStart.Location);
              }

            }
            // Modifiers are applied once, after all items are on the receipt.
            ModifierSCO();

            receiptsMaster.SetAllowReceiptRecoverLog(true);

            logReceiptRecover = string.Empty;

            // Club kartica
            if (clubCardFidelity.Length > 0)
            {
              if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal ||
                  host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard ||
                  host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
              {
                // Internal, Super and Lantario cards are re-identified. An empty result or one
                // starting with "*" counts as success and registers the card (code 730 for
                // Super/Lantario, 427 for Internal). Any other result turns loyalty off.
                logReceiptRecover = loyaltyCardValidator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(clubCardFidelity));

                if (logReceiptRecover.Length == 0 || logReceiptRecover.StartsWith("*"))
                {
                  RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber, (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor) ? 730 : 427);
                }
                else
                {
                  DeactivateOnLoyalty();
                }
              }
              else
              {
                // Card types other than Internal, SuperCard and GarraNor go through loyaltySCO,
                // and its result is added to the summary the same way.
                logReceiptRecover = loyaltySCO(new LoyaltyRegisterPromptBasic(clubCardFidelity));
              }

              errorMessage += Strings.List[643] + clubCardFidelity;
              if (logReceiptRecover.Length > 0)
                errorMessage += "   (" + logReceiptRecover.ToUpper() + ")";
              errorMessage += "\n\n\n";
            }
          

            // Kupon
            bool header = true;
            // A fresh SCO transaction collection is created before coupons are replayed through
            // KUPONI, so coupons from an earlier recovery are not kept.
            transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();
            foreach (DataRow row in dataSet.Tables[2].Rows)
            {
              // header stays true until the first coupon row, so the coupon heading is written
              // once, and the trailing blank lines are added only if at least one coupon was
              // listed.
              if (header)
                errorMessage += Strings.List[644] + "\n";

              header = false;

              string couponReturnValue = KUPONI(row[0].ToString());

              errorMessage += row[0].ToString();
              if (couponReturnValue.Length > 0)
                errorMessage += "\n   (" + couponReturnValue + ")";
              errorMessage += "\n";

            }

            if (!header)
              errorMessage += "\n\n\n";


            errorMessage += "                " + UI.Strings.List[645] + "                                        ";

            // The draft is built as a normal preview so the recovered receipt is shown before the
            // summary alert appears.
            this.ReceiptDraftBuilder(BillClosingType.NormalPreview);

            MessageAlert.Show(this, errorMessage, System.Drawing.Color.Black, System.Drawing.SystemColors.Control, Color.FromArgb(195, 194, 184), System.Drawing.Color.FromArgb(107, 28, 28));
          }
        }
        catch (Exception Ex)
        {
          receiptsMaster.SetAllowReceiptRecoverLog(true);
          MessageBox.Show(Ex.Message);
        }
      }

      // Final restore on success, matching the failed-logon path: keypad shown, receipt list
      // enabled only off self-checkout with layout 1, scroll adjusted and idle manager started.
      if (Base.Touch) holderStart.Visible = digitsStart.Visible = true;

      receiptsMaster.Enabled = ((!Albeno.Pos.SCO.Configuration.JE_SCO) && (host.StaticItems.GetInteger(StaticItemType.ModelButtonReceiptListLayout) == 1));
      receiptsMaster.OnAutoFillAdjustScrollToShowSelected();

      IdleManagerContext.Current.Start();
    }

    /// <summary>
    /// Asks for a permit when the entered count goes over the point's limit, and cancels the count
    /// if the permit is refused. A limit of 0 means no check. With a limit of 10, a count of 12
    /// prompts, while a count of 10 passes without asking.
    /// </summary>
    private void promptMaster_CountCancel(Albeno.Pos.UI.Controls.Prompt.CountCancelArgs e)
    {
      if ((host.User.Point.Count > 0) && (host.User.Point.Count < e.Count) && (!Permit.Show(this, UI.Strings.List[203], UI.Strings.List[204])))
      {
        e.Cancel = true;
      }
    }
    #endregion
  }
}
