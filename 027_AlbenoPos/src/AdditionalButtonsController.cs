/*
 * Builds the extra POS buttons shown in a modal pop-up and routes each button's click to a handler
 * on the Master form. The constructor first reads training mode from the printer configuration. It
 * then fills four ButtonGroupInfo groups keyed by AdditionalButtonType and hands the filled list
 * to the AdditionalButtons form. This order matters: each handler is chosen from the training
 * flag, and the form is initialised with the groups once. Afterwards Show places and opens the
 * form, GetButton finds the Push control bound to a button type, and FormPosition reads or moves
 * the form.
 */
using System.Collections.Generic;
using System.Drawing;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using AdditionalButtons = Albeno.Pos.UI.Forms.AdditionalButtons;

namespace Albeno.Pos
{
    internal class AdditionalButtonsController
    {
        /// <summary>
        /// Owner form. It supplies every click handler, acts as the owner of the dialog, and gives
        /// the size Show uses to place the pop-up.
        /// </summary>
        readonly Master master;

        /// <summary>
        /// Filled once by Initialize and searched by GetButton. The list order is the group order
        /// handed to the form and the order of that search.
        /// </summary>
        readonly IList<ButtonGroupInfo> groups;

        readonly AdditionalButtons form;

        /// <summary>
        /// True only when the printer configuration reports TrainingMode equal to 1. It is fixed
        /// for the life of the controller, because handlers are bound from it once during
        /// construction.
        /// </summary>
        readonly bool training;

        public AdditionalButtonsController(Master master, IPosConfiguration posConfiguration)
        {
            this.master = master;

            groups = new List<ButtonGroupInfo>();

            // handle the interface training type of behavior
            try
            {
                // The cast throws when the configured printer is not an
                // IThermalPrinterSerialConfiguration, and member access throws when Printer or
                // posConfiguration is null. The catch then treats the till as not in training. Any
                // TrainingMode other than 1, for example 0 or 2, also gives false.
                training = ((IThermalPrinterSerialConfiguration)posConfiguration.Printer).TrainingMode == 1;
            }
            catch
            {
                training = false;
            }

            // Must run after training is set, because each ButtonInfo captures its handler from
            // that flag when it is built. Must run before the form is created so that
            // form.Initialize receives filled groups rather than an empty list.
            Initialize();

            form = new AdditionalButtons();
            // The form is created once here and reused by every later Show call.
            form.Initialize(groups);
        }

        /// <summary>
        /// Registers the buttons in four groups. The number given to each ButtonGroupInfo and
        /// ButtonInfo is stored as given, for example as ButtonInfo.Ptr. When training is true,
        /// most entries get master.buttonTrainingRestriction_Clicked instead of their own handler.
        /// Entries built without the training check keep their real handler in both modes.
        /// </summary>
        private void Initialize()
        {
            // First group. Reset, Price, Display, PaperCut, Cover, Drawer and SearchTradeItems
            // keep their own handlers in training mode. Every other entry in this group is
            // switched to the restriction handler when training is true.
            ButtonGroupInfo group01 = new ButtonGroupInfo(514);
            group01.ButtonMap.Add(AdditionalButtonType.Hold, new ButtonInfo(51, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonHold_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Reset, new ButtonInfo(54, new System.EventHandler(master.buttonReset_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Duplicate, new ButtonInfo(291, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonDuplicate_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Price, new ButtonInfo(45, new System.EventHandler(master.buttonPrice_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Back, new ButtonInfo(124, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonBack_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.BackSplit, new ButtonInfo(195, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonBackSplit_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Coupons, new ButtonInfo(417, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonCoupons_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Card, new ButtonInfo(159, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonCard_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.KposStatus, new ButtonInfo(207, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonKposStatus_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Display, new ButtonInfo(48, new System.EventHandler(master.buttonDisplay_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.PaperCut, new ButtonInfo(516, new System.EventHandler(master.buttonPaperCut_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.ExternalLoyalty, new ButtonInfo(559, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonExternalLoyalty_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.LoyaltyPromoCoupon, new ButtonInfo(560, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonPromotionalCoupon_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.FreeTradeItems, new ButtonInfo(567, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonFreeTradeItems_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.ForcedDiscountItems, new ButtonInfo(619, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonForcedDiscountItems_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.ActivateLoyaltyCard, new ButtonInfo(673, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.ActivateLoyaltyCard_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.EnableReplenish, new ButtonInfo(675, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.Replenish_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.EnableSelfScan, new ButtonInfo(681, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.SelfScan_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.EnableMScan, new ButtonInfo(896, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.MScan_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.EnableDiscountBestBeforeScales, new ButtonInfo(851, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.EnableDiscountBestBeforeScales_Clicked)));
            // Cover is wired to buttonSearch2_Clicked and SearchTradeItems to
            // buttonSearch1_Clicked. The handler passed here, not the key name, decides what a
            // click runs.
            group01.ButtonMap.Add(AdditionalButtonType.Cover, new ButtonInfo(44, new System.EventHandler(master.buttonSearch2_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.Drawer, new ButtonInfo(46, new System.EventHandler(master.buttonDrawer_Clicked)));
            group01.ButtonMap.Add(AdditionalButtonType.SearchTradeItems, new ButtonInfo(43, new System.EventHandler(master.buttonSearch1_Clicked)));
            // Groups are appended in order, so group01 is the first one GetButton searches.
            groups.Add(group01);

            // Second group. Every entry here is replaced by the restriction handler in training
            // mode.
            ButtonGroupInfo group02 = new ButtonGroupInfo(455);
            group02.ButtonMap.Add(AdditionalButtonType.Document, new ButtonInfo(245, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonDocument_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.Invoice, new ButtonInfo(154, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonInvoice_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.Partner, new ButtonInfo(146, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonPartner_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.WPosSPos, new ButtonInfo(224, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonWpos_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.KposImport, new ButtonInfo(245, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonKposImport_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.CashAccount, new ButtonInfo(579, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonCashAccount_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.FiscalPrintImportedDocuments, new ButtonInfo(655, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonFiscalPrintImportedDocuments_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.EmbassiesNonFiscal, new ButtonInfo(732, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.EmbassiesNonFiscal_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.AdministrativeBan, new ButtonInfo(748, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonAdministrativeBan_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.ExportItemsToDocument, new ButtonInfo(752, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonExportItemsToDocument_Clicked)));
            group02.ButtonMap.Add(AdditionalButtonType.FiscalAdvance, new ButtonInfo(916, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonFiscalAdvance_Clicked)));
            groups.Add(group02);

            // Third group. All four entries, including EndSession and Logoff, are blocked in
            // training mode.
            ButtonGroupInfo group03 = new ButtonGroupInfo(515);
            group03.ButtonMap.Add(AdditionalButtonType.Deposit, new ButtonInfo(50, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonDeposit_Clicked)));
            group03.ButtonMap.Add(AdditionalButtonType.EndSession, new ButtonInfo(52, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonSessoff_Clicked)));
            group03.ButtonMap.Add(AdditionalButtonType.Logoff, new ButtonInfo(527, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonLogoff_Clicked)));
            group03.ButtonMap.Add(AdditionalButtonType.KposCard, new ButtonInfo(238, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonKposCard_Clicked)));
            groups.Add(group03);

            // Fourth group. It is also blocked entry by entry in training mode.
            ButtonGroupInfo group04 = new ButtonGroupInfo(707);
            group04.ButtonMap.Add(AdditionalButtonType.EnableUBP, new ButtonInfo(708, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonHUB3_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.EnableGiftCard, new ButtonInfo(740, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonGiftCard_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.OnLineVoucherStatusChange, new ButtonInfo(837, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonOnLineVoucherStatusChange_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.PosTerminalLastTransaction, new ButtonInfo(930, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonPosTerminalLastTransaction_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.ExternalAppClient, new ButtonInfo(938, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonNcrClient_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.GiftVoucher, new ButtonInfo(949, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.buttonGiftVoucher_Clicked)));
            group04.ButtonMap.Add(AdditionalButtonType.PosTerminalArchive, new ButtonInfo(959, training ? new System.EventHandler(master.buttonTrainingRestriction_Clicked) : new System.EventHandler(master.PosTerminalArchive_Clicked)));
            groups.Add(group04);
        }

        /// <summary>
        /// Sets the pop-up's location so its bottom-right corner lines up with master's width and
        /// height, then opens it modally with master as owner; the call returns when the form
        /// closes. Example: master 1024x768 and form 300x200 give Location (724, 568). A position
        /// set earlier through FormPosition is overwritten here on every call.
        /// </summary>
        public void Show()
        {
            form.Location = new Point(master.Width - form.Width, master.Height - form.Height);
            form.ShowDialog(master);
        }

        /// <summary>
        /// Walks the groups in list order and each group's keys until one equals the requested
        /// type. It then returns the Push stored on that ButtonInfo, which is whatever was last
        /// assigned to its Push property. If no group holds the type, it returns a newly created
        /// Push that neither the controller nor the groups keep, so callers never receive null for
        /// an unknown type.
        /// </summary>
        public Push GetButton(AdditionalButtonType button)
        {
            foreach (ButtonGroupInfo group in groups)
            {
                foreach (AdditionalButtonType type in group.ButtonMap.Keys)
                {
                    if (type == button)
                    {
                        return group.ButtonMap[type].Push;
                    }
                }
            }
            return new Push();
        }

        /// <summary>
        /// Reads or moves the pop-up directly. Show recomputes the location, so a value set here is
        /// replaced on the next Show.
        /// </summary>
        public Point FormPosition
        {
            get { return form.Location; }
            set { form.Location = value; }
        }
    }
}
