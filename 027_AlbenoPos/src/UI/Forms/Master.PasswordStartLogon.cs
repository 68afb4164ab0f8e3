/*
 * Runs cashier logon from the start page and, when it succeeds, prepares the sales screen for that
 * user. Outside self-checkout mode the automatic update runs first, and a TmSrb fiscal device also
 * gets journal clearing and log synchronization. Logon then uses the start buffer. A failed logon
 * shows its error, while a successful one runs a chain of checks (EFT login, receipt number,
 * scale, old session, deposit) that can each end logon early. After the checks, user rights and
 * point static items set which buttons are enabled and visible, and any recovered receipt is
 * replayed into the open receipt. A second handler asks for permission when a counted value
 * exceeds the point's Count limit.
 */
namespace Albeno.Pos.UI.Forms
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.SqlClient;
	using System.Drawing;
	using System.IO;
	using System.Resources;
	using System.Text;
	using System.Windows.Forms;

	using Devices;
	using Albeno.Pos.Configuration;
	using Albeno.Pos.Discounts;
	using Albeno.Pos.Hosts;
	using Albeno.Pos.LoyaltyWeb;
	using Albeno.Pos.SCO;
	using Albeno.Pos.StartLife;
	using Albeno.Pos.UI.Controls;
	using System.Net.NetworkInformation;

	using Albeno.Licensing.Provider;

	using EsirErrors = ESIR_API.Errors;
	using Image = System.Drawing.Image;

	/// <summary>
	/// Description of Master.
	/// </summary>
	internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
	{
		#region Methods

		/// <summary>
		/// Handles Enter on the start page inputs. The touch keypad is hidden while work runs, and
		/// most early returns put it back themselves. Paths that reach the end show it again, set
		/// the receipt list state and start the idle manager; this includes a failed logon. A
		/// failed automatic update closes the form and skips all of this.
		/// </summary>
		private void passwordStart_EditsEnter(object sender, EventArgs e)
		{
			// The update object is built in every mode but is used only when JE_SCO is false. A
			// false result from AutomaticUpdate closes the form before any logon is tried.
			IEpAutomaticPosUpdate update = new EpAutomaticPosUpdate(host, posConfiguration, company.DepartmentId);
			if (Albeno.Pos.SCO.Configuration.JE_SCO == false)
			{
				if (!update.AutomaticUpdate(this))
				{
					this.Close();
					return;
				}
			}

			// Runs only for a TmSrb fiscal device and only when the user is not coming back from a
			// break. A synchronization error is shown but does not stop logon.
			if (fiscal is TmSrb && Albeno.Pos.Hosts.Host.UserOnBreak == false)
			{
				// The wait dialog stays open for the whole ClearJournal call and closes before
				// synchronization starts.
				Wait waitOptimization = Wait.Show("OPTIMIZACIJA BAZE PODATAKA U TOKU...MOŽE POTRAJATI NEKOLIKO MINUTA" + Environment.NewLine + Environment.NewLine + "NEMOJTE GASITI KASU/RAČUNAR !!!");
				serverEsir.ClearJournal(30);
				waitOptimization.Close();

				EsirErrors errorsSynchro = new ESIR_API.Fiscals.EsirLogSynchronization(serverEsir).SynchronizeAll();
				if (errorsSynchro != null)
				{
					MessageAlert.Show(this, errorsSynchro.Message);
				}
			}

			if (Base.Touch)
			{
				holderStart.Visible = digitsStart.Visible = false;
			}

			// OldSessionManager receives the raw start buffer, and the logon uses its
			// TextInputStartBuffer as it stands after OldSessionLocals has run. The sector
			// argument is the Kpos2 sector, or 0 when Kpos2 is null.
			Wait wait = Wait.Show(Strings.List[11], textInputStart.Location);
			Albeno.Pos.Devices.OldSessionManager oldSessionManager = new Albeno.Pos.Devices.OldSessionManager(host, textInputStart.Buffer);
			oldSessionManager.OldSessionLocals(this);
			Errors errors = host.Logon(oldSessionManager.TextInputStartBuffer, host.Kpos2 == null ? 0 : host.Kpos2.Sector);
			// OnLogon is called before the logon result is checked, so it runs after both a failed
			// and a successful logon.
			receiptsMaster.OnLogon();
			wait.Close();

			if (errors != null)
			{
				// Only error pointer 571, and only with a server connection, triggers one
				// on-demand request (RequestSingle(8)) before the error is reported. A false
				// result hides the wait early, and the wait is closed either way. The logon error
				// message is then shown in every error case.
				if (errors.Ptr == 571 && host.Server != null)
				{
					wait = Wait.Show(Strings.List[107], textInputStart.Location);
					IRequestOnDemand request = new RequestOnDemandFactory().Create(host, agentIp);
					if (!request.RequestSingle(8))
					{
						wait.Hide();
					}
					wait.Close();
				}

				Message.Show(this, Strings.List[0], Strings.List[17], errors.Message, textInputStart.Location);
			}
			else
			{
				try
				{
					// SuperCard and GarraNor sectors drop the internal card setup and Carder. This
					// also hides the Card and ActivateLoyaltyCard buttons further down. Any
					// exception here is swallowed so logon can go on.
					if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
					{
						if (posConfiguration.InternalCards != null)
						{
							posConfiguration.InternalCards = null;
							host.Carder = null;
						}
					}
				}
				catch { }

				// The break flag is read before it is cleared below. A user coming back from a
				// break therefore gets an empty caption on the EFT login wait.
				bool isUserOnBreak = Albeno.Pos.Hosts.Host.UserOnBreak;

				#region EFT POS (SERBIA)

				// EFT login runs only when a POS terminal exists and the sector has EFT payment
				// settings. A user without EFT cashier data, or settings missing tag 827 or 3486,
				// ends logon with the keypad restored.
				if (posTerminal != null && host.User.Point.Sector.EftPayment != null)
				{
					if (host.User.EftCashier == null)
					{
						Message.Show(this, Strings.List[0], Strings.List[484], null, textInputStart.Location);
						if (Base.Touch)
						{
							holderStart.Visible = digitsStart.Visible = true;
						}
						return;
					}
					if (host.User.Point.Sector.EftPayment.Tags.Find(827) == null || host.User.Point.Sector.EftPayment.Tags.Find(3486) == null)
					{
						Message.Show(this, Strings.List[0], Strings.List[487], null, textInputStart.Location);
						if (Base.Touch)
						{
							holderStart.Visible = digitsStart.Visible = true;
						}
						return;
					}
					// A nonzero EftLoginRepeat static item replaces the terminal's LoginRepeat.
					// Zero keeps the terminal's own value.
					if (host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EftLoginRepeat) != 0)
						posTerminal.LoginRepeat = Convert.ToInt32(host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EftLoginRepeat));

					wait = Wait.Show(isUserOnBreak ? "" : Strings.List[469], textInputStart.Location);
					// A PosTerminalException does not stop logon. The error is shown, the terminal
					// is disconnected and posTerminal becomes null, so later steps that take
					// posTerminal (the validator and SetButtonVisibility) receive null.
					try
					{
						posTerminal.Login(host.User.EftCashier.CashierId, host.User.EftCashier.Password);
					}
					catch (Albeno.Pos.Devices.PosTerminalException)
					{
						Message.Show(this, Strings.List[0], Strings.List[469], Strings.List[485], textInputStart.Location);
						posTerminal.Disconnect();
						posTerminal = null;
					}
					finally
					{
						wait.Close();
					}
				}
				#endregion

				// Cleared only after both reads of UserOnBreak above, which depend on its earlier
				// value.
				Albeno.Pos.Hosts.Host.UserOnBreak = false;

				buttonLayoutHelper.SetLabelAlertFrame(pageStart, ClientSize, textInputStart, false);

				#region Card number validation

				// The validator is chosen by the sector's loyalty card type. It must exist before
				// DeactivateLoyaltyCardResponse, the redeem-offer factory and receipt recovery,
				// because all of them use it.
				loyaltyCardValidator = new LoyaltyCardValidatorFactory(this, host, posConfiguration.Printer, fiscal.OnLineFiscalization, shortcutsMaster).Create(host.User.Point.Sector.LoyaltyCard);

				#endregion

				#region Preparation data for modifiers of receipt 

				//Load interested parties for modifiers
				DraftModifierManager.Initialization(host);

				//Reset card server result
				cardsServerResult = null;

				//Reset states of receipt modifiers
				receiptModifiersManager.Deactivate();

				//Response on loyalty card validation
				loyaltyCardValidator.DeactivateLoyaltyCardResponse();

				#endregion

				this.ILoyaltySuperCardRedeemOffer = LoyaltyRedeemOfferFactory.Create(host.User.Point.Sector.LoyaltyCard, this, host, loyaltyCardValidator);

				// Only a point whose receipt number is 1 asks the server for the next number. A
				// server error ends logon. A returned value of 0 or 1 leaves the point at 1, while
				// a returned 57 makes the point start at 57.
				if (host.Server != null && host.User.Point.Receipt == 1)
				{
					long receiptNumber = 0;
					errors = host.Server.ReceiptNext(
						(int)host.User.Point.Sector.Unit.Ptr,
						(int)host.User.Point.Sector.Ptr,
						host.PosNumber,
						ref receiptNumber);
					if (errors != null)
					{
						Message.Show(this, Strings.List[0], Strings.List[374], errors.Message, textInputStart.Location);
						if (Base.Touch)
						{
							holderStart.Visible = digitsStart.Visible = true;
						}
						return;
					}
					else
					{
						if (receiptNumber > 1)
						{
							host.User.Point.Receipt = receiptNumber;
						}
					}
				}
				// With PaidPartner on the fiscal device, the sector's partner is set to fiscalize
				// as the Partner payment type.
				if (fiscal.PaidPartner && host.User.Point.Sector.Partner != null)
				{
					host.User.Point.Sector.Partner.Fiscal = Albeno.Pos.Devices.PaymentType.Partner;
				}

				// A failed checkout scale setup check ends logon at this point.
				if (!CheckCheckoutScaleSetup()) return;

				#region FLAG FOR FISCAL

				// UseDiscount and the item discount display mode are copied from the point to the
				// fiscal device before anything is printed. The display mode is cast straight from
				// the static item integer.
				fiscal.UseDiscount = host.User.Point.UseDiscountOnPrinter;
				fiscal.FiscalItemDiscountDisplay = (Albeno.Pos.Devices.FiscalItemDiscountDisplay)
					host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableModelDiscountDisplayOnItemFiscalCG);
				#endregion

				fiscal.Display(Strings.List[116]);
				secondaryDisplay.Display(Strings.List[116], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				receiptsMaster.User = host.User;
				groupsMaster.List = host.User.Groups;

				// The drawer button is enabled by right 14, or by the
				// EnableOpenDrawerAuthorization static item equal to 2. The additional Drawer
				// button then takes its enabled state from the layout helper.
				buttonDrawer.Enabled =
					host.User.Rights.Contains(14) || host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableOpenDrawerAuthorization) == 2;
				buttonsController.GetButton(AdditionalButtonType.Drawer).Enabled =
					buttonLayoutHelper.SetAdditionalButtonEnabled(AdditionalButtonType.Drawer);

				buttonsController.GetButton(AdditionalButtonType.Deposit).Enabled =
					host.User.Rights.Contains(13);

				buttonSearchTradeItems.Enabled = !host.User.Point.DisableTradeItemsSearch;
				buttonsController.GetButton(AdditionalButtonType.SearchTradeItems).Enabled =
					buttonLayoutHelper.SetAdditionalButtonEnabled(AdditionalButtonType.SearchTradeItems);
				buttonsController.GetButton(AdditionalButtonType.LoyaltyPromoCoupon).Visible = host.User.Point.UseLoyalty;
				// Coupons are shown when barcode coupons are on and either Wpos is null or it
				// allows coupons.
				buttonsController.GetButton(AdditionalButtonType.Coupons).Visible =
					(host.Wpos == null || host.Wpos.AllowCoupons) && host.User.Point.UseBarcodeCoupons;
				buttonsController.GetButton(AdditionalButtonType.ExternalLoyalty).Visible =
					!String.IsNullOrEmpty(host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.ExternalLoyaltyText));

				#region Checkout Scale monitoring and Quantity control
				quantityControler =
					new Albeno.Pos.SCO.QuantityControlerFactory().Create(host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.ControlDecimalCountOnItems), this);
				#endregion

				//Analytics and packaging
				this.ClerkAnalytics = ClerkAnalyticsFactory.Create(host);
				packaging = PackagingFactory.Create(host, this);


				#region Restrict non-numeric input to keyboard input
				// The special characters static item sets both the prompt's maximal length and
				// whether lowercase letters are accepted.
				specials = new Albeno.Pos.UI.Controls.PromptOnSpecialFactory().Create(
					new Albeno.Pos.UI.Controls.PromptOnSpecialList(host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.SpecialCharactersOnPrompt)),
					digitsMaster);
				promptMaster.MaximalLength = specials.MaximalLength;
				AllowLetterLowerCase = specials.AllowLetterLowerCase;
				#endregion

				#region Checking if user allowed to do CASH ACCOUNT printing on LO via Web Windows Service
				// These configurations are built here because the CashAccount button visibility
				// below reads them.
				flagCashAccount = new Albeno.Pos.LoyaltyWeb.ReceiptCopyOutput(host, posConfiguration);
				VReceiptConfiguration = Albeno.Pos.VReceiptConfigurationFactory.Create(host, posConfiguration, this);
				printViaServiceConfiguration = new PrintViaServiceConfiguration(posConfiguration, host);
				#endregion

				promptMaster.Initialize(host);

				// logOnPos must exist before receipt recovery, which writes the recovery action
				// through it.
				logOnPos = new LogOnPosFactory().CreateMLP(host);//Log cashier

				fiscalWriterManager = new Albeno.Pos.Devices.FiscalWriterManagerFactory().Create(Albeno.Pos.Devices.FiscalWriterType.None, fiscal, host, posConfiguration);

				oldSessionCheck = new Albeno.Pos.Devices.OldSessionCheck(host);
				Errors errorCheckOldSession = oldSessionCheck.Validate();
				// The buffer validator is assigned before the old-session result is checked, so it
				// exists even when logon stops there.
				promptMasterBufferValidator = new PromptMasterBufferValidator(host);

				// A failed old-session check always stops logon. The keypad is restored; when the
				// error does not ask for a reset, the session is also ended, but only if EndSession
				// is enabled.
				if (errorCheckOldSession != null)
				{
					MessageAlert.Show(this, errorCheckOldSession.Message);
					if (Base.Touch)
					{
						holderStart.Visible = digitsStart.Visible = true;
					}
					if (!errorCheckOldSession.Reset)
					{
						if (buttonsController.GetButton(AdditionalButtonType.EndSession).Enabled)
						{
							buttonSessoff_Clicked(null, null);
						}
					}
					return;
				}

				// When deposit initialization is not allowed, logon ends with the keypad restored.
				if (Albeno.Pos.Devices.InitializeDepozitInFactory.Allow(host, fiscal, this) == false)
				{
					if (Base.Touch)
					{
						holderStart.Visible = digitsStart.Visible = true;
					}
					return;
				}

				#region Back receipt initializer

				// Tag and Visible receive the same bool through chained assignment. Sector Back
				// values 1 and 2 both show only Back. Value 3 also shows BackSplit when the user
				// has right 17. Any other value, or a fiscal device without FlagBacks, hides both
				// buttons.
				if (fiscal.FlagBacks)
				{
					int validateBackToRegulativa = host.User.Point.Sector.Back;

					switch (validateBackToRegulativa)
					{
						case 1:
							buttonsController.GetButton(AdditionalButtonType.Back).Tag =
								buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;

							buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag =
								buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;

							break;
						case 2:
							buttonsController.GetButton(AdditionalButtonType.Back).Tag =
								buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;

							buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag =
								buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;

							break;
						case 3:
							buttonsController.GetButton(AdditionalButtonType.Back).Tag =
								buttonsController.GetButton(AdditionalButtonType.Back).Visible = true;

							buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag =
								buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = host.User.Rights.Contains(17);

							break;
						default:
							buttonsController.GetButton(AdditionalButtonType.Back).Tag =
								buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;

							buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag =
								buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;

							break;
					}
				}
				else
				{
					buttonsController.GetButton(AdditionalButtonType.Back).Tag =
						buttonsController.GetButton(AdditionalButtonType.Back).Visible = false;

					buttonsController.GetButton(AdditionalButtonType.BackSplit).Tag =
						buttonsController.GetButton(AdditionalButtonType.BackSplit).Visible = false;
				}
				#endregion
				#region Partners initializer

				// The partner field and the Partner and Invoice buttons are set only when Kpos2 is
				// null; otherwise they keep their earlier values. Showing them needs a sector
				// partner, a server and right 20.
				if (host.Kpos2 == null)
				{
					partner = buttonsController.GetButton(AdditionalButtonType.Partner).Visible
						= buttonsController.GetButton(AdditionalButtonType.Invoice).Visible
						= host.User.Point.Sector.Partner != null && host.Server != null && host.User.Rights.Contains(20);
				}
				#endregion

				buttonsController.GetButton(AdditionalButtonType.Document).Visible = host.User.Point.Sector.UseGenericDocumentsImport;
				buttonsController.GetButton(AdditionalButtonType.CashAccount).Visible = printViaServiceConfiguration.VisibleCashAccountButton(flagCashAccount);
				// Static item values 1 and 2 both require a configured Windows service host. A
				// missing or empty host only shows a warning, and logon continues.
				if (host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "1"
					|| host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableDocumentPrintingViaWindowsService) == "2")
				{
					if (posConfiguration.Winservice == null || posConfiguration.Winservice.Iphost == "")
					{
						Message.Show(this, Strings.List[0], Strings.List[2], Strings.List[582], textInputStart.Location);
					}
				}
				#region Cards module

				// Visibility is assigned and tested in one expression. When the button is visible,
				// the carder's caller takes the language, point, sector, unit and year of the
				// current point.
				if (buttonsController.GetButton(AdditionalButtonType.Card).Visible =
					host.Carder != null && host.User.Point.Sector.UserCards != null)
				{
					buttonsController.GetButton(AdditionalButtonType.Card).Enabled = true;
					host.Carder.Caller.Lang = host.User.Point.Sector.Unit.Lang;
					host.Carder.Caller.Point = host.PosNumber;
					host.Carder.Caller.Sector = (int)host.User.Point.Sector.Ptr;
					host.Carder.Caller.Unit = (int)host.User.Point.Sector.Unit.Ptr;
					host.Carder.Caller.Year = host.User.Point.Sector.Unit.Year;
				}
				#endregion

				// Cancel on the card form exits the whole application, not only the logon.
				if (LoginValidatorDialogResult.ShowCardForm(this, textInputStart.Location.Y + textInputStart.Height, fiscal) == DialogResult.Cancel)
				{
					Application.Exit();
					return;
				}

				Ptr = 1;
				// Rights 4, 6 and 26 are cached in fields here, so a later change in rights is not
				// seen until the next logon.
				rightDelete = host.User.Rights.Contains(4);
				rightHolds = host.User.Rights.Contains(6);
				rightForcedDiscountItems = host.User.Rights.Contains(26);

				// Sending the start page to the back uncovers the sales page.
				pageStart.SendToBack();

				ResetGlobalReceiptModifiers();
				ResetReceiptModifiers();
				// The gift card helper is created here because the EnableGiftCard button below
				// shows only when its Id is positive.
				giftCardExceptionalItemsOnReceipt = ExceptionalItemsOnReceiptFactory.Create(host, ExceptionalItemsOnReceiptType.GiftCardItem);

				#region Set faithfull button

				loyaltyButtonChoiceModifier = new LoyaltyButtonChoiceModifier(host);
				buttonLoyalty.Visible = loyaltyButtonChoiceModifier.ButtonVisible;
				buttonLoyalty.Enabled = loyaltyButtonChoiceModifier.ButtonVisible;
				buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
				#endregion



				#region Set card info via StarLife
				cardInfoStartLife = StartLifeManageFactory.Create(host, shortcutsMaster);
				#endregion

				#region Draft receipt for property items
				draftPropertyItems = new DraftPropertyItemsReceiptsStatisticsBuild(host);
				#endregion

				#region Client app
				externalAppSetup = new Albeno.Pos.SCO.ExternalAppManager().Create(this.Handle, host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableExternalAppInvoke));
				#endregion

				#region VisibleAdditionalButtons
				buttonsController.GetButton(AdditionalButtonType.ActivateLoyaltyCard).Visible =
					posConfiguration.InternalCards != null && host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableLoyaltyCardActivation) == 2;
				buttonsController.GetButton(AdditionalButtonType.ForcedDiscountItems).Visible =
					discountForcedParametersCollection != null && discountForcedParametersCollection.Count > 0;
				buttonsController.GetButton(AdditionalButtonType.FiscalPrintImportedDocuments).Visible =
					host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableFiscalPrintImportedDocuments) != string.Empty;
				buttonsController.GetButton(AdditionalButtonType.EnableReplenish).Visible =
					host.User.Point.StaticItems.GetBoolean(Albeno.Pos.Hosts.StaticItemType.EnableReplenish);
				// EnableSelfScan value 1 shows SelfScan, 2 shows MScan and 3 shows both. Any other
				// value hides both buttons.
				buttonsController.GetButton(AdditionalButtonType.EnableSelfScan).Visible =
					host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableSelfScan) == 1
					|| host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableSelfScan) == 3;
				buttonsController.GetButton(AdditionalButtonType.EnableMScan).Visible =
					host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableSelfScan) == 2
					|| host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableSelfScan) == 3;
				buttonsController.GetButton(AdditionalButtonType.EnableUBP).Visible =
					host.User.Point.StaticItems.GetString(Albeno.Pos.Hosts.StaticItemType.EnableUtilityBillPayment) != string.Empty;
				buttonsController.GetButton(AdditionalButtonType.EmbassiesNonFiscal).Visible =
					host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EmbassiesNonFiscalReceipt) > 0;
				buttonsController.GetButton(AdditionalButtonType.EnableGiftCard).Visible =
					giftCardExceptionalItemsOnReceipt.Id > 0;
				buttonsController.GetButton(AdditionalButtonType.AdministrativeBan).Visible =
					host.User.Point.Sector.PaymentMethodsAddministrativeBan.Use;
				buttonsController.GetButton(AdditionalButtonType.ExportItemsToDocument).Visible =
					host.User.Point.Sector.ExportDocumentAlphaCodesItems2Doc.Count > 0;
				buttonsController.GetButton(AdditionalButtonType.OnLineVoucherStatusChange).Visible
					= host.User.Point.AllowOnLineVoucherStatusRevert;
				buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Visible =
					host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.EnableButtonSnizenoRinfuz) > 0;
				// FiscalAdvance is shown for a TmSrb fiscal device unless
				// DisableAdvanceFiscalization equals 1.
				buttonsController.GetButton(AdditionalButtonType.FiscalAdvance).Visible =
					fiscal is TmSrb && !(host.User.Point.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.DisableAdvanceFiscalization) == 1);
				buttonsController.GetButton(AdditionalButtonType.PosTerminalLastTransaction).Visible =
					new Albeno.Pos.Devices.PosTerminalValidator(posTerminal).PosTerminalManagerAllow();
				buttonsController.GetButton(AdditionalButtonType.ExternalAppClient).Visible = externalAppSetup.Activated();
				buttonsController.GetButton(AdditionalButtonType.ExternalAppClient).Ptr = externalAppSetup.IdButton;
				buttonsController.GetButton(AdditionalButtonType.GiftVoucher).Visible =
					host.DepositPaymentGift.Count > 0;
				buttonsController.GetButton(AdditionalButtonType.PosTerminalArchive).Visible =
					host.User.Point.StaticItems.GetBoolean(Albeno.Pos.Hosts.StaticItemType.EnablePosTerminalArchive);

				#endregion

				buttonSearchCovers.Enabled = packaging.ButtonSearchCoversEnabled;

				// The layout helper runs after every individual visibility has been set and is
				// ended before the Cover enabled state is taken from it.
				buttonLayoutHelper.SetButtonVisibility(buttonsController, posTerminal, this, buttonAdditional);
				buttonLayoutHelper.EndInitialize();
				buttonsController.GetButton(AdditionalButtonType.Cover).Enabled =
					buttonLayoutHelper.SetButtonEnabledValue(packaging.ButtonSearchCoversEnabled);

				#region Receipt recovery

				// The DisableReceiptRecovery flag is handed to the configuration before the
				// recovery query runs. A result that is not a DataSet skips recovery.
				Albeno.Pos.SCO.Configuration.SetValueReceiptRecovery(host.User.Point.StaticItems.GetBoolean(Albeno.Pos.Hosts.StaticItemType.DisableReceiptRecovery));

				// In the returned DataSet, table 0 row 0 holds a value shown in the summary
				// (column 0) and the loyalty card (column 1). Table 1 holds the items and table 2
				// holds the coupons. Replay happens only when table 1 has rows.
				object recovered = Albeno.Pos.Hosts.Host.ReceiptRecover(0, string.Empty, string.Empty, string.Empty, 0m, 4, host.ConnectionString, -1);

				if (recovered is DataSet)
				{
					try
					{
						DataSet dataSet = (DataSet)recovered;
						if (dataSet.Tables[1].Rows.Count > 0)
						{
							string info = Strings.List[641].ToUpper() + "\n\n" + Strings.List[642].ToUpper() + dataSet.Tables[0].Rows[0][0].ToString() + "\n\n\n";
							string loyaltyCard = string.Empty;
							string result = string.Empty;
							decimal quantity = 0;

							logOnPos.ActionLog("[OPORAVAK RACUNA]", 0, ILogOnPosType.MLP_RECEIPT_RECOVER);

							if (dataSet.Tables[0].Rows.Count > 0)
							{
								loyaltyCard = dataSet.Tables[0].Rows[0][1].ToString();
							}

							// Recovery logging is off while items are replayed. It is switched
							// back on after ModifierSCO, or in the catch when replay throws.
							receiptsMaster.SetAllowReceiptRecoverLog(false);

							// Each item row holds a barcode (column 0), a quantity (column 1) and
							// a receipt index (column 2). A negative quantity with index 2 deletes
							// receipt item 2 and reverses modifiers, while index -1 voids by
							// barcode instead. A positive quantity inserts the absolute amount and
							// stores the index as the item's Pair.
							foreach (DataRow row in dataSet.Tables[1].Rows)
							{
								quantity = decimal.Parse(row[1].ToString());

								returnValue = AddItemSCO(row[0].ToString(), quantity, out ItemDetails, out getItemsDetailsResponceData,
									out recordgetItemDetails, out receiptItemgetItemDetails);
								// A non-empty AddItemSCO result means the barcode failed, and that
								// result is reported in place of any insert or delete.
								if (returnValue.Length == 0)
								{
									if (quantity < 0)
									{
										if ((short)row[2] > -1)
										{
											ReceiptItem markedItem = receiptsMaster.Receipt.Items[(short)row[2]];
											this.Refresh();
											result = receiptsMaster.Delete(host.User.Ptr, markedItem, true);
											receiptModifiersManager.Reverse();
										}
										else
										{
											result = VoidItemRecover(row[0].ToString(), quantity.ToString(), recordgetItemDetails, receiptItemgetItemDetails, true);
										}
									}
									else
									{
										result = InsertItemSCO(Math.Abs(quantity), recordgetItemDetails, receiptItemgetItemDetails, (short)row[2]);
										receiptItemgetItemDetails.Pair = (short)row[2];
									}
								}
								else
								{
									result = returnValue;
								}

								// A failed row shows its message with the barcode, and replay
								// continues with the next row.
								if (result.Length > 0)
								{
									Message.Show(this, Strings.List[0], result, "Barcode: " + row[0].ToString(), textInputStart.Location);
								}
							}

							ModifierSCO();
							receiptsMaster.SetAllowReceiptRecoverLog(true);

							string loyaltyResult = string.Empty;
							// Internal, SuperCard and GarraNor cards are identified again through
							// the validator; other types go through loyaltySCO. Any result is
							// added to the summary in uppercase inside parentheses.
							if (loyaltyCard.Length > 0)
							{
								if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.Internal
									|| host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard
									|| host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
								{
									loyaltyResult = loyaltyCardValidator.IdentifyReceiptRecover(new LoyaltyRegisterPromptBasic(loyaltyCard));
									// An empty result, or one starting with "*", counts as
									// success. SuperCard and GarraNor register with 730, and
									// Internal registers with 427.
									if (loyaltyResult.Length == 0 || loyaltyResult.StartsWith("*"))
									{
										RegisterLoyaltyCardId(loyaltyCardValidator.CardNumber,
											host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor ? 730 : 427);
									}
									else
									{
										DeactivateOnLoyalty();
									}
								}
								else
								{
									loyaltyResult = loyaltySCO(new LoyaltyRegisterPromptBasic(loyaltyCard));
								}

								info = info + Strings.List[643] + loyaltyCard;
								if (loyaltyResult.Length > 0)
								{
									info = info + "   (" + loyaltyResult.ToUpper() + ")";
								}
								info += "\n\n\n";
							}

							// The coupon heading is written only before the first coupon. Each
							// code is applied again through KUPONI, and its result is shown
							// beneath it. The trailing blank lines are added only when at least
							// one coupon exists.
							bool firstCoupon = true;
							// A new transaction collection is assigned before coupons are applied,
							// even when table 2 is empty.
							transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();
							foreach (DataRow couponRow in dataSet.Tables[2].Rows)
							{
								if (firstCoupon)
								{
									info = info + Strings.List[644] + "\n";
								}
								firstCoupon = false;

								string couponResult = KUPONI(couponRow[0].ToString());
								info += couponRow[0].ToString();
								if (couponResult.Length > 0)
								{
									info = info + "\n   (" + couponResult + ")";
								}
								info += "\n";
							}
							if (!firstCoupon)
							{
								info += "\n\n\n";
							}

							info = info + "                " + Strings.List[645] + "                                        ";

							// The draft preview is built before the summary alert, so the replayed
							// receipt is in place when the alert shows.
							ReceiptDraftBuilder(BillClosingType.NormalPreview, true, false);
							MessageAlert.Show(this, info, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
						}
					}
					catch (Exception ex)
					{
						receiptsMaster.SetAllowReceiptRecoverLog(true);
						MessageBox.Show(ex.Message);
					}
				}

				#endregion
			}

			// Reached after a failed logon as well as a successful one, so the keypad comes back
			// in both cases.
			if (Base.Touch)
			{
				holderStart.Visible = digitsStart.Visible = true;
			}

			// The receipt list is enabled only outside self-checkout mode and only with receipt
			// list layout model 1.
			receiptsMaster.Enabled = !Albeno.Pos.SCO.Configuration.JE_SCO
				&& host.StaticItems.GetInteger(Albeno.Pos.Hosts.StaticItemType.ModelButtonReceiptListLayout) == 1;

			receiptsMaster.OnAutoFillAdjustScrollToShowSelected();

			IdleManagerContext.Current.Start();
		}

		/// <summary>
		/// The check applies only when the point's Count is positive; zero or less never cancels.
		/// With Count 10, an entered 12 asks for permission and a refusal sets Cancel, while an
		/// entered 10 passes without asking.
		/// </summary>
		private void promptMaster_CountCancel(Albeno.Pos.UI.Controls.Prompt.CountCancelArgs e)
		{
			if (host.User.Point.Count > 0)
			{
				if (host.User.Point.Count < e.Count && !Permit.Show(this, Strings.List[203], Strings.List[204]))
				{
					e.Cancel = true;

				}
			}
		}
		#endregion
	}
}
