/*
 * Runs the NCR self-checkout side of the Master form. It builds the length-prefixed Totals message
 * and records the card amounts it would accept, then checks a tendered card amount against that
 * record. It also logs off or restarts the POS, ends an SCO transaction and starts the SCO
 * listeners. TotalsNcrSco writes lastTotalsExpectedCardAmounts and ValidateCardTenderAmount reads
 * it, so a Totals round must come before the tender check means anything. For the NCR model,
 * NcrOnStart subscribes to the listener events. A lost connection logs off, builds a new listener
 * and calls NcrOnStart again, and each incoming message is handed to processNCR on the UI thread.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Albeno.Pos.UI.Forms.Base, IManualBillDiscountPerformer, Albeno.Pos.Discounts.IDiscountReporter, Albeno.Pos.Discounts.IGetCountDiscountPerformer, Albeno.Pos.Discounts.IGetBufferDiscountPerformer, Albeno.Pos.Discounts.IDiscountPointItemsExtension
    {
        /// <summary>
        /// Returns the receipt draft total in cents. The cast truncates rather than rounds, so a
        /// total of 12.349 becomes 1234.
        /// </summary>
        private int GetTotal()
        {
            Draft listaRacuna = this.receiptsMaster.Draft();
            return (int)(listaRacuna.Items.Total * 100);
        }

        // Validates the POS-computed expected card tender amount (in cents) against
        // what NCR actually tendered. Every Totals round sent in this transaction
        // is accepted as a valid expectation.
        // Returns an empty string when the tendered amount is acceptable, otherwise a Serbian
        // operator-facing message.
        private string ValidateCardTenderAmount(int tenderAmount)
        {
            // Before any Totals round has been sent, the list is missing or empty and any amount
            // is accepted, with only a warning logged.
            if (this.lastTotalsExpectedCardAmounts == null || this.lastTotalsExpectedCardAmounts.Count == 0)
            {
                Logger.Log.Warn("Card tender amount check skipped: no Totals sent yet in this transaction.");
                return string.Empty;
            }

            // The match must be exact to the cent; there is no tolerance around the candidates.
            if (this.lastTotalsExpectedCardAmounts.Contains(tenderAmount))
            {
                return string.Empty;
            }

            // The trailing Enforced value is the constant true, so this log line always reports
            // enforcement.
            Logger.Log.WarnFormat(
                "CARD TENDER AMOUNT MISMATCH: NCR tendered {0}, POS expects one of [{1}]. Enforced: {2}",
                tenderAmount,
                string.Join(", ", this.lastTotalsExpectedCardAmounts),
                true);

            return "IZNOS ZA PLACANJE JE PROMENJEN.\nMOLIMO POKUSAJTE PONOVO.";
        }

        /// <summary>
        /// Builds and stores the NCR Totals message and returns through lefttopay the balance it
        /// reports. A positive previewTotalAmount is a total fixed from the UI; it replaces the
        /// computed TotalAmount and brings in the loyalty rounding difference.
        /// </summary>
        private Albeno.Pos.SCO.OnTotalsNcrScoResult TotalsNcrSco(out int lefttopay, int previewTotalAmount)
        {
            int amount = 0;
            int itemCount = 0;
            int tenderPayed = 0;
            int leftToPay = 0;
            // Expected card amount candidates for this Totals round, in cents.
            System.Collections.Generic.List<int> expectedCardAmounts = new System.Collections.Generic.List<int>();
            string json = string.Empty;
            string amountString = string.Empty;
            string leftToPayString = string.Empty;
            string error = string.Empty;
            Albeno.Pos.SCO.OnTotalsNcrScoError typeError = Albeno.Pos.SCO.OnTotalsNcrScoError.Null;

            byte[] byteArrayMessage;
            byte[] lenghtByte;
            byte[] outPut;

            // This draft total in cents is taken before the SCO amounts and is used only for
            // DiscountAmount, as the draft total minus amount.
            int TotalAmountNonDiscount = this.GetTotal();

            // GetItemsSCO also fills the out fields itemEntryAddItems, amountAddItems and
            // textEntryAddItems, which are read below. A returned text ending in #MSG207# marks a
            // benefit-payment error; the marker is stripped and the rest becomes the error text.
            string DrawerName = this.GetItemsSCO(0, string.Empty, out itemEntryAddItems, out amountAddItems, out textEntryAddItems);
            if (DrawerName.Length > 0 && DrawerName.EndsWith("#MSG207#"))
            {
                error = DrawerName.Replace("#MSG207#", string.Empty);
                typeError = Albeno.Pos.SCO.OnTotalsNcrScoError.ScoBenefitPayment;
            }

            // With no SCO items, amount, itemCount and leftToPay stay 0 and no candidates are
            // recorded. The next tender check is then skipped, because it sees an empty list.
            if (this.ncrScoItemCollection != null && this.ncrScoItemCollection.Count != 0)
            {
                // amountAddItems is in currency units; multiplying by 100 and casting truncates it
                // to whole cents.
                amount = (int)(amountAddItems * 100M);

                itemCount = ncrScoItemCollection.GetCollectionItemCount();
                tenderPayed = this.ncrScoItemCollection.TotalTenderPayed();

                leftToPay = MITAVEL.NcrMessages.ChangeRounder(amount, tenderPayed);
                //Ako je zakucan broj preko UI, onda setuj finalni ispisani total
                if (previewTotalAmount > 0)
                {
                    // The loyalty redemption round difference is converted to cents. It is added
                    // to the preview total and to leftToPay so both show the same adjusted figure,
                    // and loyaltyCardValidator is read only on this path.
                    int AdjustmentBonusDiff = (int)(loyaltyCardValidator.LoyaltyCardInfoResponse.DraftDiscountRedemptionRoundDifferenceTotal * 100);
                    Albeno.Pos.SCO.OnLogger.OnDebugLog($"Inside OnTotalsNcrScoResult TotalsNcrSco, using redeem/bonus points >> amount: {amount}, leftToPay: {leftToPay}, diff: {AdjustmentBonusDiff}, previewTotalAmount: {previewTotalAmount}");
                    previewTotalAmount += AdjustmentBonusDiff;
                    leftToPay += AdjustmentBonusDiff;
                    Albeno.Pos.SCO.OnLogger.OnDebugLog($"New values of leftToPay: {leftToPay}, previewTotalAmount: {previewTotalAmount}");
                    // Each candidate is in cents. For example, with amount 10000, tenderPayed 2000
                    // and a difference of -40, the candidates are 7960 and 8000, followed by the
                    // adjusted leftToPay.
                    expectedCardAmounts.Add(amount - tenderPayed + AdjustmentBonusDiff);
                }
                expectedCardAmounts.Add(amount - tenderPayed);
                expectedCardAmounts.Add(leftToPay);
            }
            amountString = amount.ToString();
            leftToPayString = leftToPay.ToString();

            MITAVEL.NcrXmlMessage ncrXmlMessage = new MITAVEL.NcrXmlMessage();
            //totals
            ncrXmlMessage.BeginMessageB2("Totals");
            
            // A fixed preview total wins. Otherwise a zero or negative amount is sent as "0".
            if (previewTotalAmount > 0)
            {
                ncrXmlMessage.IntegerField("TotalAmount", previewTotalAmount.ToString());
            }
            else
            {
                ncrXmlMessage.IntegerField("TotalAmount", amount > 0 ? amountString : "0");
            }

            ncrXmlMessage.IntegerField("ItemCount", itemCount.ToString());
            // BalanceDue never goes below zero. Once nothing is left to pay, ChangeDue carries the
            // overpayment plus the ChangeDueRounder result, and TenderType is set to Cash.
            ncrXmlMessage.IntegerField("BalanceDue", leftToPay <= 0 ? "0" : leftToPayString);
            if (leftToPay <= 0)
            {
                ncrXmlMessage.IntegerField("ChangeDue", (System.Math.Abs(leftToPay) + MITAVEL.NcrMessages.ChangeDueRounder(amount, tenderPayed)).ToString());
            }
            ncrXmlMessage.StringField("TenderType", leftToPay <= 0 ? "Cash" : string.Empty);
            // Ako je skenirana kartica dodaj <Points>, koristeci samo poslednjih 6 karaktera
            if (this.ncrScoItemCollection != null && ncrScoItemCollection.SUPER_CARD.Length > 0)
            {
                // Only the last 6 characters of SUPER_CARD are sent as Points.
                ncrXmlMessage.IntegerField("Points", Albeno.Pos.SCO.StringExtension.GetStringTail(ncrScoItemCollection.SUPER_CARD, 6));
            }

            ncrXmlMessage.IntegerField("DiscountAmount", (TotalAmountNonDiscount - amount).ToString());

            ncrXmlMessage.EndMessage();
            json = ncrXmlMessage.GetXML();
            Logger.Log.InfoFormat("#<<BYPOS >> ({0}) TenderType Totals(check)...", "sent = " + json);

            // Frames the message as a 4-byte length followed by the UTF-8 bytes. BitConverter
            // follows machine byte order, little-endian on Windows x86/x64, and the reverse makes
            // the length big-endian. A 300-byte payload is therefore prefixed with 00 00 01 2C.
            byteArrayMessage = System.Text.Encoding.UTF8.GetBytes(json);
            lenghtByte = System.BitConverter.GetBytes(byteArrayMessage.Length);
            System.Array.Reverse(lenghtByte);
            outPut = MITAVEL.NcrMessages.Combine(lenghtByte, byteArrayMessage);

            // Replaces the previous round's candidates, so ValidateCardTenderAmount checks only
            // against the latest Totals sent. The framed bytes are kept alongside them.
            this.lastTotalsExpectedCardAmounts = expectedCardAmounts;
            this.lastTotalsMessageBytes = outPut;

            lefttopay = leftToPay;
            return new Albeno.Pos.SCO.OnTotalsNcrScoResult(outPut, error, typeError);
        }

        /// <summary>
        /// ModifyDraft runs with Normal closing before the policy check, so the draft is modified
        /// even when the result is hidden. The result is empty when hidden or when there are no
        /// unused barcodes. Otherwise it is the text Strings.List[547] on the first line, then one
        /// barcode per line.
        /// </summary>
        private string UnUsedBarCodeCouponsNCR()
        {
            string unusedBarcodes = string.Empty;
            Draft draft = this.receiptsMaster.Draft();
            this.ModifyDraft(draft, Albeno.Pos.Discounts.BillClosingType.Normal);
            if (UnusedBarcodesPolicyManager.HideUnusedBarcodeInfo(host))
                return unusedBarcodes;
            if (draft.UnusedBarcodes.Count == 0)
                return unusedBarcodes;
            foreach (UnusedBarcode unusedBarcode in draft.UnusedBarcodes)
            {
                unusedBarcodes = unusedBarcodes + unusedBarcode.Barcode + "\n";
            }

            return string.Format("{0}\n" + unusedBarcodes, Strings.List[547]);
        }

        /// <summary>
        /// Returns an empty string on success, or the reason logoff did not complete. Pending items
        /// are voided and closed by a cash payment first. The screen is reset only when the receipt
        /// is empty and no bills are on hold.
        /// </summary>
        public string LogOff_SCO()
        {
            string returnMessage;

            this.Refresh();

            returnMessage = string.Empty;
            System.Windows.Forms.MethodInvoker updater = null; 

            try
            {
                // void any pending items, then close them with a cash payment
                if (receiptsMaster.Receipt.Items.Count > 0)
                {
                    this.VoidBillSCO_AAA();
                    this.CashPaySCO_AAA(string.Empty);
                }

                // only tear down UI if the bill is fully done (receipt empty + no holds)
                if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
                {
                    digitsStart.OnDelete();
                    this.Ptr = 0;
                    fiscal.Display(Strings.List[117]);
                    this.groupsMaster.List = null;
                    receiptsMaster.Clear();
                    IdleManagerContext.Current.Stop();
                    pageStart.BringToFront();
                    // Errors from clearing the user are ignored so the remaining teardown and the
                    // EFT logoff still run.
                    try{this.host.User.Groups.Clear();} catch{}
                    try{this.host.User = null;} catch{}
                    // updater is always null at this point, so a new invoker is built every time.
                    // EftLogoff then runs synchronously on the UI thread through Invoke.
                    if (updater == null){
                        updater = new System.Windows.Forms.MethodInvoker(() =>
                        {
                            this.EftLogoff();
                        });
                    }
                        this.Invoke(updater);
                }
                else
                {
                    returnMessage = "Postoje stavke racuna (otvoreni racuni).";
                }
            }
            catch (System.Exception err)
            {
                // Any failure during void, payment or teardown is returned as its message text
                // instead of being thrown.
                returnMessage = err.Message;
            }

            return returnMessage;

        }

        /// <summary>
        /// Does nothing while a debugger is attached. Otherwise it launches RestarterSCO.exe from
        /// the startup folder with this process id as its argument, on the UI thread, then kills
        /// its own process. The return value is therefore seen only when a debugger is attached or
        /// an error occurs.
        /// </summary>
        public string ShutDownSelf()
        {
            string returnMessage = string.Empty;

            if (!System.Diagnostics.Debugger.IsAttached)
            {
                try
                {
                    int id = System.Diagnostics.Process.GetCurrentProcess().Id;
                    this.Invoke(new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = System.Windows.Forms.Application.StartupPath + "\\RestarterSCO.exe",
                            Arguments = id.ToString()
                        });
                    }));

                    System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessById(id);

                    process.Kill();
                }
                catch (System.Exception err)
                {
                    returnMessage = err.Message;
                }
            }

            return returnMessage;
        }

        /// <summary>
        /// The end-transaction bytes are built before NscScoReseter runs, so the reset cannot
        /// affect the message being returned.
        /// </summary>
        private byte[] EndTransactionNcrSco(string transactionId)
        {
            Albeno.Pos.SCO.MessageBuilderNCR builder = new Albeno.Pos.SCO.MessageBuilderNCR();
            byte[] output = builder.EndTransactionNcrSco(transactionId);

            this.NscScoReseter();
            return output;
        }

        /// <summary>
        /// An existing listener whose status is Running, Stopped or Broken is left alone, and the
        /// method returns. Only for other states does it report errorInternal, or call OnStart and
        /// subscribe the lost-connection and message handlers when OnStart succeeds.
        /// </summary>
        private void NcrOnStart()
        {
            if (ScoListener != null)
            {
                if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Running)
                {
                    Logger.Log.InfoFormat("ScoListener <{0}>", "NCR already running");
                    return;
                }
                else if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Stopped)
                {
                    Logger.Log.InfoFormat("ScoListener <{0}>", "NCR Stopped");
                    return;
                }
                else if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Broken)
                {
                    Logger.Log.InfoFormat("ScoListener <{0}>", "NCR Broken");
                    return;
                }
            }
            if (ScoListener.errorInternal != null)
            {
                Logger.Log.InfoFormat($"ScoListener <{$"NCR{ScoListener.errorInternal.Message}"}>");
            }
            else
            {
                if (ScoListener.OnStart())
                {
                    //NcrScoEp tcp/ip subscribers
                    ScoListener.EpOnMessageNcr_OnLostConnectionRestartPos += ScoListenerOnEpOnMessageNcrOnLostConnectionRestartPos;
                    ScoListener.EpOnMessageNcrCommunique += ScoListenerOnEpOnMessageNcrCommunique;
                }
            }

        }

        /// <summary>
        /// Logs off through ExecuteSecure and ignores any failure so reconnection still happens. A
        /// fresh listener is then built on the same port and address and started through
        /// NcrOnStart.
        /// </summary>
        private void ScoListenerOnEpOnMessageNcrOnLostConnectionRestartPos(object sender, MITAVEL.EpOnMessageNcrEventArgs epOnMessageNcrEventArgs)
        {
            try
            {
                System.Action updater = () =>
                {
                    LogOff_SCO();
                };
                this.ExecuteSecure(updater);
            }
            catch { }

            this.ScoListener = new MITAVEL.ScoListener(PORT_MAIN, this.IP_ADDRESS);
            NcrOnStart();
        }

        /// <summary>
        /// The stream, message and client are read from the event arguments before marshalling, and
        /// processNCR then runs on the UI thread. ObjectDisposedException and
        /// InvalidOperationException from Invoke are swallowed, since these arise when the form is
        /// already closing or gone.
        /// </summary>
        private void ScoListenerOnEpOnMessageNcrCommunique(object sender, MITAVEL.EpOnMessageNcrCommuniqueEventArgs e)
        {
            if (e == null) return;
            System.Net.Sockets.NetworkStream stream = e.ScoUtilListenerStream.NetworkStreamer;
            string message = e.MessageCommunique;
            System.Net.Sockets.TcpClient client = e.ScoUtilListenerStream.TCP_CLIENT_LISTENER;
            var capturedListener = sender as MITAVEL.ScoListener;
            System.Action action = new System.Action(() =>
            {
                try {             
                    // Log framing info ONCE per session when detected (from tunnel-prefixed data).
                    if (!ncrFramingLogged && capturedListener != null && capturedListener.FramingInfo != null) {
                        Logger.Log.InfoFormat("NCR listener framing detected: {0}", capturedListener.FramingInfo);
                        ncrFramingLogged = true;
                    }
                    this.processNCR(stream, message, client);
                } catch (System.Exception ex) { Logger.Log.Error("processNCR failed", ex); }
            });

            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (System.ObjectDisposedException) { }
            catch (System.InvalidOperationException) { }
        }

        private string getCleanStringNonDiacritics(string accentedStr)
        {
            // Encodes with the ISO-8859-8 code page and decodes the bytes as UTF-8. ASCII text
            // passes through unchanged; any other character becomes whatever the code page
            // fallback and the UTF-8 decoder produce.
            string uni = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(accentedStr));
            return uni;
        }
        /// <summary>
        /// Reads the SCO settings and starts the listeners. Nothing happens when the Sco section is
        /// absent. Any exception, including an unparsable address or a port already in use, is
        /// logged and ends setup, which may leave some listeners already running.
        /// </summary>
        private void ScoServerStarter()
        {
            string scoModel;
            try
            {
                
                if (this.posConfiguration.Sco != null)
                {
                    this.PORT_MAIN = this.posConfiguration.Sco.PortScoMain;
                    this.PORT_CANCEL = this.posConfiguration.Sco.PortScoCancel;
                    this.PORT_POSEVENTS = this.posConfiguration.Sco.PortScoPosEvents;
                    this.PORT_CANCELPOSEVENTS = this.posConfiguration.Sco.PortScoCancelPosEvents;
                    this.IP_ADDRESS = this.posConfiguration.Server.AgentIp;
                    this.PASSWORD_SCO = this.posConfiguration.Sco.ScoPassword;

                    scoModel = string.Empty;
                    this.TopMost = false;
                    try
                    {
                        // A missing or failing ScoModel value is treated as an empty model, which
                        // selects the non-NCR branch.
                        scoModel = posConfiguration.Sco.ScoModel.ToUpper();
                    }
                    catch
                    {
                        scoModel = string.Empty;
                    }
                    if (scoModel == "NCR")
                    {
                        // NCR validates only the main port, and the accepted range here is 1 to
                        // 65095. On failure, setup returns before SetValueSCO(true) is called.
                        if (this.PORT_MAIN > 65095 || this.PORT_MAIN < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("SCO-NCR configuration is not valid /check main port/!");
                            return;
                        }

                        this.ScoListener = new MITAVEL.ScoListener(this.PORT_MAIN, this.IP_ADDRESS);
                        NcrOnStart();

                        Albeno.Pos.SCO.Configuration.SetValueSCO(true);
                    }
                    else
                    {
                        // The non-NCR setup requires all four ports to be in the range 1 to 65095.
                        if (this.PORT_MAIN > 65095 || this.PORT_MAIN < 1 || this.PORT_CANCEL > 65095 || this.PORT_CANCEL < 1 ||
                        this.PORT_POSEVENTS > 65095 || this.PORT_POSEVENTS < 1 || this.PORT_CANCELPOSEVENTS > 65095 || this.PORT_CANCELPOSEVENTS < 1)
                        {
                            System.Windows.Forms.MessageBox.Show("SCO configuration not valid!");
                            return;
                        }

                        // IPAddress.Parse throws on a malformed AgentIp. The outer catch then logs
                        // the error and ends setup, possibly with some listeners already started.
                        this.ipPointMain = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.IP_ADDRESS), this.PORT_MAIN);
                        this.ipPointCancel = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.IP_ADDRESS), this.PORT_CANCEL);
                        this.ipPointPosEvents = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.IP_ADDRESS), this.PORT_POSEVENTS);
                        this.ipPointCancelPosEvents = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(this.IP_ADDRESS), this.PORT_CANCELPOSEVENTS);

                        ipPoints = new System.Net.IPEndPoint[] { ipPointMain, ipPointCancel, ipPointPosEvents, ipPointCancelPosEvents };

                        // One stream slot exists per endpoint, in the same order as ipPoints.
                        // Slots 0 and 1 are handed to the main and cancel listener threads.
                        nwStream = new System.Net.Sockets.NetworkStream[4];
                        nwStream[0] = null;
                        nwStream[1] = null;
                        nwStream[2] = null;
                        nwStream[3] = null;

                        this.transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();

                        // Start binds the port and throws if it is taken. That error is also
                        // logged by the outer catch.
                        TcpServerListenerMAIN = new System.Net.Sockets.TcpListener(this.ipPoints[0]);
                        TcpServerListenerMAIN.Start();
                        byte[] bytesFromDatagram = null;

                        // The main and cancel listeners share ListenerMainCancel, each with its
                        // own port and client field. Each listener is started before its thread,
                        // so the thread receives a bound listener.
                        System.Threading.Thread newThread = new System.Threading.Thread(() => ListenerMainCancel(this.TcpServerListenerMAIN, this.nwStream[0],
                                                                                                                bytesFromDatagram, this.ipPoints[0].Port, this.TcpClientListenerMAIN));
                        newThread.Start();

                        TcpServerListenerCANCEL = new System.Net.Sockets.TcpListener(this.ipPoints[1]);
                        TcpServerListenerCANCEL.Start();
                        byte[] bytesFromDatagram2 = null;

                        System.Threading.Thread newThread2 = new System.Threading.Thread(() => ListenerMainCancel(TcpServerListenerCANCEL, nwStream[1],
                                                                                                                 bytesFromDatagram2, this.ipPoints[1].Port, this.TcpClientListenerCANCEL));
                        newThread2.Start();

                        TcpServerListenerPOSEVENTS = new System.Net.Sockets.TcpListener(this.ipPoints[2]);
                        TcpServerListenerPOSEVENTS.Start();

                        // The POS-events port uses a separate writer loop instead of
                        // ListenerMainCancel.
                        System.Threading.Thread newThread3 = new System.Threading.Thread(() => writeWhileListener(this.TcpServerListenerPOSEVENTS));
                        newThread3.Start();

                        Albeno.Pos.SCO.Configuration.SetValueSCO(true);
                    }
                }
            }
            catch (System.Exception err)
            {
                Logger.Log.Error("SCO server start failed", err);
            }
        }

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
