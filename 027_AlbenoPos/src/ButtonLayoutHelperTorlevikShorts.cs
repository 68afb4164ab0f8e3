/*
 * Adds four extra buttons to the master form and rearranges its existing ones.
 * ButtonLayoutHelperInitialize creates the extra buttons in buttonConfig, keyed by name.
 * SetButtonVisibility then sets their visibility, puts them into the holderFirst and holderSecond
 * panels, moves or disables standard buttons and wires click handlers to Master. The firstLogin
 * flag guards the one-time steps, so after EndInitialize only visibility changes take effect.
 * ButtonLayoutHelperInitialize must run before SetButtonVisibility, which reads buttonConfig by
 * key and throws KeyNotFoundException if the buttons are missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;

using Albeno.Pos.ProfitApp;
using Albeno.Pos.Configuration;
using Albeno.Pos.SCO;
using Button = Albeno.Pos.UI.Controls.Button;
using Point = System.Drawing.Point;

namespace Albeno.Pos
{
    class ButtonLayoutHelperTorlevikShorts : IButtonLayoutHelper
    {
        private Host host;
        private IDictionary<string, Button> buttonConfig;
        /// <summary>
        /// Cleared only by EndInitialize; while it is true, the create, place and wire steps run on
        /// every call.
        /// </summary>
        private bool firstLogin = true; 
        private LabelAlertFrame statusFrame;

        internal ButtonLayoutHelperTorlevikShorts(Host host)
        {
            this.host = host;
            buttonConfig = new Dictionary<string, Button>();
        }

        public void ButtonLayoutHelperInitialize()
        {
            // Repeating this before EndInitialize throws ArgumentException, because Dictionary.Add
            // rejects a name that is already present.
            if (!firstLogin)
                return;
            //home
            buttonConfig.Add("buttonPaymentCardDirect", new Button()
            {
                Visible = false,
                Enabled = false,
                Location = new System.Drawing.Point(80, 60),
                Name = "buttonPaymentCardDirect",
                Ptr = 972,
                Size = new System.Drawing.Size(160, 60),
                TabIndex = 19
            });
            buttonConfig.Add("buttonCashAccountDirect", new Button()
            {
                Visible = false,
                Enabled = true,
                Location = new System.Drawing.Point(0, 60),
                Name = "buttonCashAccountDirect",
                Ptr = 971,
                Size = new System.Drawing.Size(80, 60),
                TabIndex = 18
            });
            buttonConfig.Add("buttonDiscountBestBeforeScales", new Button()
            {
                Visible = false,
                Enabled = true,
                Location = new System.Drawing.Point(160, 0),
                Name = "buttonDiscountBestBeforeScales",
                Ptr = 851,
                Size = new System.Drawing.Size(80, 60),
                TabIndex = 14
            });

            buttonConfig.Add("buttonPauseBreak", new Button()
            {
                Visible = true,
                Enabled = true,
                Location = new System.Drawing.Point(0, 0),
                Name = "buttonPauseBreak",
                Ptr = 970,
                Size = new System.Drawing.Size(80, 60),
                TabIndex = 12
            });

        }

        /// <summary>
        /// Places the extra buttons at the locations set in ButtonLayoutHelperInitialize.
        /// holderSecond gets the card payment button at (80,60) and the cash account button at
        /// (0,60); holderFirst gets the pause button at (0,0) and the discount button at (160,0).
        /// </summary>
        private void ReorderButtonLayout(Panel holderFirst, Panel holderSecond, Panel pageStart)
        {
            if (!firstLogin)
                return;

            holderSecond.Controls.Add(buttonConfig["buttonPaymentCardDirect"]);
            holderSecond.Controls.Add(buttonConfig["buttonCashAccountDirect"]);
            holderFirst.Controls.Add(buttonConfig["buttonDiscountBestBeforeScales"]);
            holderFirst.Controls.Add(buttonConfig["buttonPauseBreak"]);
        }

        private void ReorderButton(Panel holderFirst, Panel holderSecond, Panel pageStart, Control button)
        {
            if (!firstLogin)
                return;

            // Only buttonAdditional moves; any other control stays where it is. A null button
            // throws when its Name is read.
            if (button.Name == "buttonAdditional")
            {
                holderFirst.Controls.Remove(button);
                holderSecond.Controls.Add(button);
            }
        }

        public void EndInitialize()
        {
            firstLogin = false;
        }

        /// <summary>
        /// Guarded by firstLogin, so each handler is attached once; a second += would run the
        /// Master method twice per click.
        /// </summary>
        private void SetButtonEventHandler(Master master)
        {
            if (!firstLogin)
                return;

            SetButtonEventHandler("buttonPaymentCardDirect", master.buttonPaymentCardDirect_Clicked);
            SetButtonEventHandler("buttonCashAccountDirect", master.buttonCashAccountDirect_Clicked);
            SetButtonEventHandler("buttonDiscountBestBeforeScales", master.EnableDiscountBestBeforeScales_Clicked);
            SetButtonEventHandler("buttonPauseBreak", master.buttonPauseBreak_Clicked);

        }

        /// <summary>
        /// Unknown names and null entries are skipped without error.
        /// </summary>
        private void SetButtonEventHandler(string name, EventHandler onClick)
        {
            if (buttonConfig.ContainsKey(name))
            {

                var btn = buttonConfig[name];
                if (btn != null)
                {
                    btn.Clicked += onClick;
                }
            }

        }

        /// <summary>
        /// Does nothing for a name not created in ButtonLayoutHelperInitialize.
        /// </summary>
        public void SetButtonEnabled(string name, bool enabled)
        {
            if (buttonConfig.ContainsKey(name))
            {
                var btn = buttonConfig[name];
                if (btn != null)
                {
                    btn.Enabled = enabled;
                }
            }
        }
        public void SetButtonVisible(string name, bool visible)
        {
            if (buttonConfig.ContainsKey(name))
            {
                var btn = buttonConfig[name];
                if (btn != null)
                {
                    btn.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Visibility is refreshed on every call, while each panel step below checks firstLogin
        /// itself.
        /// </summary>
        public void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal, Master master,
            Control buttonAdditional)
        {
            SetButtonVisibility(buttonsController, posTerminal);

            // Panels are found by control name: panelRight and pageStart on master, holderMaster
            // inside panelRight, and the two holders inside holderMaster.
            var panelRight = master.Controls["panelRight"] as Panel;
            
            if (panelRight != null)
            {
                var holderMaster = panelRight.Controls["holderMaster"] as Panel;

                if (holderMaster != null)
                {
                    var holderFirst = holderMaster.Controls["holderFirst"] as Panel;
                    var holderSecond = holderMaster.Controls["holderSecond"] as Panel;

                    var pageStart = master.Controls["pageStart"] as Panel;
                    

                    // This early return also skips the handler wiring at the end, while a missing
                    // panelRight or holderMaster does not.
                    if (holderFirst == null || holderSecond == null || pageStart == null)
                      return;

                    ReorderButtonLayout(holderFirst, holderSecond, pageStart);

                    // Must come before the buttonAdditional placement below, which looks the
                    // button up in holderSecond and finds it there only after this move.
                    ReorderButton(holderFirst, holderSecond, pageStart, buttonAdditional);


                    // Buttons sent to (15000, 15000) are also disabled by MainButtonLocation.
                    // buttonVoid, buttonAdditional and buttonPayments get real positions and keep
                    // their enabled state.
                    MainButtonLocation("buttonDiscount", holderMaster, new Point(15000, 15000));
                    MainButtonLocation("pushReceiptList", holderFirst, new Point(15000, 15000));
                    MainButtonLocation("buttonSearchCovers", holderSecond, new Point(15000, 15000));
                    MainButtonLocation("buttonDrawer", holderSecond, new Point(15000, 15000));
                    MainButtonLocation("buttonSearchTradeItems", holderSecond, new Point(15000, 15000));
                    MainButtonLocation("buttonVoid", holderFirst, new Point(80, 0));
                    MainButtonLocation("buttonAdditional", holderSecond, new Point(0, 0));
                    MainButtonLocation("buttonPayments", holderSecond, new Point(80, 0));
                }
            }
            SetButtonEventHandler(master);
        }

        private void MainButtonLocation(string buttonName, Panel pageHolder, System.Drawing.Point point)
        {
            // The name is looked up only in the given panel; a button held in another panel is
            // left alone.
            Control button = pageHolder.Controls[buttonName];
            if (button != null)
            {
                button.Location = point;
                // An X of exactly 15000 is the signal to disable; any other point only moves the
                // button.
                if (point.X == 15000)
                {
                    button.Enabled = false;
                }
            }

        }

        private void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal)
        {
             // The controller's button for this function is always hidden. The layout's own
             // discount button shows only when the point's static item is above zero, and the card
             // payment button only when a POS terminal is present.
             buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Visible = false;

             buttonConfig["buttonDiscountBestBeforeScales"].Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz) > 0;
             buttonConfig["buttonPauseBreak"].Visible = true;
             buttonConfig["buttonCashAccountDirect"].Visible = true;
             buttonConfig["buttonPaymentCardDirect"].Visible = posTerminal != null;
        }

        public void SetLabelAlertFrame(Panel pageStart, Size client, Control child, bool visible)
        {
            if (statusFrame == null)
            {
                // Created once and added to the first pageStart passed in. Later calls reuse it
                // and keep the width taken from that first child.
                statusFrame = new LabelAlertFrame(UI.Strings.List[973], Colors.Black, Colors.KhakiLight, Colors.GrayLight, Colors.Green, new System.Drawing.Size(child.Width - 10, 35), 3);
                statusFrame.Font = Fonts.Bold8;
                statusFrame.Name = "statusFrame";
                statusFrame.Size = new System.Drawing.Size(child.Width - 10, 35);
                statusFrame.TabIndex = 12;
                statusFrame.Text = UI.Strings.List[647];
                statusFrame.Visible = false;
                pageStart.Controls.Add(statusFrame);
            }

            if (visible)
            {
                // Lines up with a child centred in client and sits 15 pixels above it: client
                // 800x600, child 400x200 and frame height 35 give (200, 150). The position changes
                // only when the frame is shown.
                statusFrame.Location = new Point(client.Width / 2 - child.Width / 2, client.Height / 2 - child.Height / 2 - statusFrame.Height - 15);
            }
            statusFrame.Visible = visible;
        }


        public bool SetAdditionalButtonEnabled(AdditionalButtonType additionalButtonType)
        {
            // The drawer button is enabled by user right 14 or when the point's static item equals
            // 2.
            if (additionalButtonType == AdditionalButtonType.Drawer)
            {
                return host.User.Rights.Contains(14) || host.User.Point.StaticItems.GetInteger(StaticItemType.EnableOpenDrawerAuthorization) == 2;
            }
            if (additionalButtonType == AdditionalButtonType.SearchTradeItems)
            {
                return !host.User.Point.DisableTradeItemsSearch;
            }
            // Every other button type reports disabled.
            return false;
        }

        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        public bool SetButtonEnabledValue(bool enabled)
        {
            return enabled;
        }
    }
}
