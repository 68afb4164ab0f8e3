/*
 * Builds and sends the messages that drive an NCR self-checkout (SCO) lane from the POS form, and
 * starts the SCO listeners. ScoServerStarter reads the SCO settings and picks a path. For the NCR
 * model it creates a ScoListener and hooks its events; otherwise it opens raw TCP listeners on
 * worker threads. Incoming NCR messages reach processNCR through ExecuteSecure. A lost connection
 * logs the lane off and rebuilds the listener. TotalsNcrSco turns the current draft and SCO item
 * collection into a length-prefixed "Totals" XML message, with every amount in integer hundredths.
 * LogOff_SCO and ShutDownSelf clear or restart the lane.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using Albeno.Pos.Logging;
using Albeno.Pos.Localization;
using Albeno.Pos.Discounts;
using Albeno.Pos.Loyalty;
using Albeno.Pos.Hosts;
using Albeno.Pos.Configuration;
using Albeno.Pos.SCO;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.Scanners;
using Albeno.Pos.Devices.Scales;
using Albeno.Pos.UI.Devices;
using Albeno.Pos.External;
using Albeno.Pos.Receipts;
using Albeno.Pos.PriceCheckers;
using Albeno.Pos.Security;
using Albeno.Pos.Products.Picture;
using Albeno.Pos.Communication;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Bills;
using Albeno.Pos.UI.Commands;
using Albeno.Pos.DB;
using Albeno.Pos.ExternalSlip;
using Albeno.Pos.OnlineOrder;

using SPar;
using System.Data.SqlClient;
using System.Data;
using System.Net;
using System.Net.Sockets;
using Albeno.Fiscal.Common.XReport;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Exceptions;
using Albeno.Displays.Ocd.Client;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension,
                                           IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        private int GetTotal()
        {
            // Takes the draft total times 100, and the int cast truncates toward zero. For
            // example, 12.345 becomes 1234 and 10.00 becomes 1000.
            Draft draft = receiptsMaster.Draft();
            return (int)(draft.Items.Total * 100);
        }


        //NCR
        private SCO.OnTotalsNcrScoResult TotalsNcrSco(out int lefttopay, int previewTotalAmount)
        {
            // All amounts in this method are integer hundredths of the currency unit, matching
            // GetTotal.
            int amount = 0;
            int itemCount = 0;
            int totalTenderPayed = 0;

            int leftToPay = 0;

            string _totalAmount = string.Empty;
            string _blanceDue = string.Empty;
            string _message_display = string.Empty;

            SCO.OnTotalsNcrScoError OnTotalsNcrScoError = SCO.OnTotalsNcrScoError.Null;


            // The draft total is taken before GetItemsSCO runs. At the end it is compared with the
            // SCO amount to report DiscountAmount.
            int totalDiscounts = GetTotal();



            // GetItemsSCO fills the itemEntryAddItems, amountAddItems and textEntryAddItems
            // fields. A returned text ending in the "#MSG207#" marker is treated as a message to
            // display, with the marker stripped, and the result is flagged as ScoBenefitPayment.
            string rtn = GetItemsSCO(0m, string.Empty, out itemEntryAddItems, out amountAddItems, out textEntryAddItems);
            if (rtn.Length > 0 && rtn.EndsWith("#MSG207#"))
            {
                _message_display = rtn.Replace("#MSG207#", string.Empty);
                OnTotalsNcrScoError = SCO.OnTotalsNcrScoError.ScoBenefitPayment;
            }



            // With no SCO items, amount, itemCount and leftToPay stay 0, so the message reports
            // zero totals and the zero balance branch below.
            if (ncrScoItemCollection != null && ncrScoItemCollection.Count != 0)
            {
                amount = (int)(amountAddItems * 100);
                itemCount = ncrScoItemCollection.GetCollectionItemCount();
                totalTenderPayed = ncrScoItemCollection.TotalTenderPayed();

                leftToPay = MITAVEL.NcrMessages.ChangeRounder(amount, totalTenderPayed);

                if (previewTotalAmount > 0)
                {
                    // When a preview total is given, the loyalty redemption rounding difference is
                    // added to both the preview total and the balance. For example, leftToPay 500
                    // and a difference of 0.02 (2) give 502.
                    int roundDifference = (int)(loyaltyCardValidator.LoyaltyCardInfoResponse.DraftDiscountRedemptionRoundDifferenceTotal * 100);
                    SCO.OnLogger.OnDebugLog(string.Format("Inside OnTotalsNcrScoResult TotalsNcrSco, using redeem/bonus points >> amount: {0}, leftToPay: {1}, diff: {2}, previewTotalAmount: {3}", amount, leftToPay, roundDifference, previewTotalAmount));
                    previewTotalAmount += roundDifference;
                    leftToPay += roundDifference;
                    SCO.OnLogger.OnDebugLog(string.Format("New values of leftToPay: {0}, previewTotalAmount: {1}", leftToPay, previewTotalAmount));
                }
            }

            _totalAmount = amount.ToString();
            _blanceDue = leftToPay.ToString();


            MITAVEL.NcrXmlMessage ncrxmlmsg = new MITAVEL.NcrXmlMessage();
            ncrxmlmsg.BeginMessageB2("Totals");
            if (previewTotalAmount > 0)
            {
                // A positive preview total takes the place of the collection amount in
                // TotalAmount. ItemCount and BalanceDue still come from the collection.
                ncrxmlmsg.IntegerField("TotalAmount", previewTotalAmount.ToString());
            }
            else
            {
                ncrxmlmsg.IntegerField("TotalAmount", amount > 0 ? _totalAmount : "0");
            }
            ncrxmlmsg.IntegerField("ItemCount", itemCount.ToString());
            // A zero or negative balance means the customer has paid in full, so BalanceDue is
            // sent as "0" and the overpayment goes to ChangeDue instead.
            ncrxmlmsg.IntegerField("BalanceDue", leftToPay <= 0 ? "0" : _blanceDue);

            if (leftToPay <= 0)
            {
                // Change is the overpaid amount plus the ChangeDueRounder adjustment. For example,
                // leftToPay -150 gives 150 plus that adjustment.
                ncrxmlmsg.IntegerField("ChangeDue", (Math.Abs(leftToPay) + MITAVEL.NcrMessages.ChangeDueRounder(amount, totalTenderPayed)).ToString());
            }

            ncrxmlmsg.StringField("TenderType", leftToPay <= 0 ? "Cash" : string.Empty);

            if (ncrScoItemCollection != null && ncrScoItemCollection.SUPER_CARD.Length > 0)
            {
                // Points are filled only when a loyalty card string is present on the collection.
                // The value sent is whatever GetStringTail(6) returns for it.
                ncrxmlmsg.IntegerField("Points", ncrScoItemCollection.SUPER_CARD.GetStringTail(6));
            }

            // Draft total minus the SCO amount. For example, a draft of 1000 against an amount of
            // 950 reports a DiscountAmount of 50.
            ncrxmlmsg.IntegerField("DiscountAmount", (totalDiscounts - amount).ToString());
            ncrxmlmsg.EndMessage();

            string message = ncrxmlmsg.GetXML();

            Logger.Log.InfoFormat("#<<BYPOS >> ({0}) " + "TenderType" + " " + "Totals" + "(" + "check)..." + "", "sent = " + message + "");

            // The frame is a 4-byte length prefix followed by the UTF-8 bytes. BitConverter is
            // little-endian on typical hardware, so reversing gives a big-endian length: a
            // 300-byte message gets the prefix 00 00 01 2C.
            byte[] messageBytes = System.Text.Encoding.UTF8.GetBytes(message);
            byte[] prefix = BitConverter.GetBytes(messageBytes.Length);
            Array.Reverse(prefix);
            byte[] sendBytes = MITAVEL.NcrMessages.Combine(prefix, messageBytes);

            // The out value is the balance after any rounding adjustment, so it can be negative
            // when change is due.
            lefttopay = leftToPay;

            return new SCO.OnTotalsNcrScoResult(sendBytes, _message_display, OnTotalsNcrScoError);
        }

        private string UnUsedBarCodeCouponsNCR()
        {
            string barcodes = string.Empty;
            Draft draft = receiptsMaster.Draft();
            // ModifyDraft with Normal closing runs before UnusedBarcodes is read, so the list
            // reflects that step.
            ModifyDraft(draft, BillClosingType.Normal);

            if (draft.UnusedBarcodes.Count == 0)
            {
                return barcodes;
            }

            foreach (UnusedBarcode unusedBarcode in draft.UnusedBarcodes)
            {
                barcodes = barcodes + unusedBarcode.Barcode + "\n";
            }

            // Produces a header line from the string table, then one barcode per line. An empty
            // list returns an empty string instead.
            return string.Format("{0}\n" + barcodes, Strings.List[547]);
        }

        public string LogOff_SCO()
        {
            string the_message = string.Empty;

            MethodInvoker methodInvoker = null;
            // Returns an empty string on success. Otherwise it returns the blocking reason or the
            // exception message.
            Refresh();

            the_message = string.Empty;

            try
            {
                // An open bill is voided and then cash-paid first, so the receipt can end up empty
                // before the reset check.
                if (receiptsMaster.Receipt.Items.Count > 0)
                {
                    VoidBillSCO_AAA();

                    CashPaySCO_AAA(string.Empty);
                }

                // Reset happens only when the receipt is empty and there are no held bills.
                // Otherwise the lane stays logged on and a message is returned.
                if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
                {
                    digitsStart.OnDelete();
                    this.Ptr = 0;

                    fiscal.Display(Strings.List[117]);

                    groupsMaster.List = null;
                    receiptsMaster.Clear();
                    IdleManagerContext.Current.Stop();

                    pageStart.BringToFront();

                    // Clearing groups and the user are each wrapped separately, so a failure in
                    // one still lets the other and the EFT logoff run.
                    try
                    {
                        host.User.Groups.Clear();
                    }
                    catch
                    {
                    }
                    try
                    {
                        host.User = null;
                    }
                    catch
                    {
                    }

                    if (methodInvoker == null)
                    {
                        methodInvoker = delegate
                        {
                            EftLogoff();
                        };
                    }

                    // Invoke runs EftLogoff on the form's UI thread and waits for it to finish.
                    this.Invoke(methodInvoker);
                }
                else
                {
                    the_message = "Postoje stavke racuna (otvoreni racuni).";
                }
            }
            catch (Exception ex_logoff_sco)
            {
                the_message = ex_logoff_sco.Message;
            }

            return the_message;
        }

        public string ShutDownSelf()
        {
            string the_message = string.Empty;
       
            // Nothing happens under a debugger, and the method then returns an empty string.
            if ((!Debugger.IsAttached))
            {
                try
                {
                    int pId = Process.GetCurrentProcess().Id;
                    // The restarter process is started on the UI thread and given this process's
                    // id as its argument, before this process kills itself.
                    Invoke(new MethodInvoker(delegate
                    {

                        Process.Start(new ProcessStartInfo
                        {
                            FileName = Application.StartupPath + @"\RestarterSCO.exe",
                            Arguments = pId.ToString()
                        });
                    }));

                    Process myProcess = Process.GetProcessById(pId);
                    myProcess.Kill();

                }
                catch (Exception ex_shutdownself)
                {
                    the_message = ex_shutdownself.Message;
                }
            }

            return the_message;
        }
             
        private byte[] EndTransactionNcrSco(string transactionId)
        {
            // The end-transaction bytes are built before NscScoReseter runs, so the reset cannot
            // affect the returned message.
            byte[] btr = new SCO.MessageBuilderNCR().EndTransactionNcrSco(transactionId);
            NscScoReseter();
            return btr;
        }

        //NCR SCO start
        private void NcrOnStart()
        {
            // An existing listener in the Running, Stopped or Broken state is left as is. Only a
            // listener in some other state continues to the start attempt.
            if (ScoListener != null)
            {
                if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Running)
                {
                    Logger.Log.InfoFormat("ScoListener <NCR already running>");
                    return;
                }

                if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Stopped)
                {
                    Logger.Log.InfoFormat("ScoListener <NCR Stopped>");
                    return;
                }

                if (ScoListener.scoUtilListenerStreamStatus == MITAVEL.ScoUtilListenerStreamStatus.Broken)
                {
                    Logger.Log.InfoFormat("ScoListener <NCR Broken>");
                    return;
                }
            }


            if (ScoListener.errorInternal != null)
            {
                Logger.Log.InfoFormat("{0}", string.Format("ScoListener <NCR{0}>", ScoListener.errorInternal.Message));
                return;
            }

            // The two event handlers are subscribed only when OnStart succeeds, so a failed start
            // leaves the listener with no handlers.
            if (ScoListener.OnStart())
            {
                ScoListener.EpOnMessageNcr_OnLostConnectionRestartPos += ScoListenerOnEpOnMessageNcrOnLostConnectionRestartPos;
                ScoListener.EpOnMessageNcrCommunique += ScoListenerOnEpOnMessageNcrCommunique;
            }
        }


        //NCR SCO
        private void ScoListenerOnEpOnMessageNcrOnLostConnectionRestartPos(object sender, MITAVEL.EpOnMessageNcrEventArgs epOnMessageNcrEventArgs)
        {
            Action action = null;
            try
            {

                if (action == null)
                {
                    action = delegate
                    {
                        LogOff_SCO();
                    };
                }

                // Logs the lane off through ExecuteSecure, and any exception is swallowed so the
                // listener is still rebuilt below.
                ExecuteSecure(action);
            }
            catch
            {


            }

            // Builds a fresh listener on the same port and address and starts it. NcrOnStart then
            // subscribes both handlers to the new instance.
            ScoListener = new MITAVEL.ScoListener(this.PORT_MAIN, IP_ADDRESS);
            NcrOnStart();
        }

        private void ScoListenerOnEpOnMessageNcrCommunique(object sender, MITAVEL.EpOnMessageNcrCommuniqueEventArgs epOnMessageNcrCommuniqueEventArgs)
        {
            Action action = null;
            try
            {
                // A null event argument is ignored. Otherwise processNCR gets the stream, the
                // message and the TCP client through ExecuteSecure.
                if (epOnMessageNcrCommuniqueEventArgs != null)
                {
                    if (action == null)
                    {
                        action = delegate
                        {
                            processNCR(
                                epOnMessageNcrCommuniqueEventArgs.ScoUtilListenerStream.NetworkStreamer,
                                epOnMessageNcrCommuniqueEventArgs.MessageCommunique,
                                epOnMessageNcrCommuniqueEventArgs.ScoUtilListenerStream.TCP_CLIENT_LISTENER

                                );
                        };
                    }

                    ExecuteSecure(action);
                }
            }
            catch
            {

            }
        }


        private string getCleanStringNonDiacritics(string accentedStr)
        {
            string returnStr;
            byte[] tempBytes;
            // Encodes the text with the ISO-8859-8 code page, then reads those bytes back as
            // UTF-8. Plain ASCII text passes through unchanged.
            tempBytes = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(accentedStr);
            returnStr = System.Text.Encoding.UTF8.GetString(tempBytes);
            return returnStr;
        }



        //NCR
        private void ScoServerStarter()
        {
            // Any exception, including a bad IP address or a port already in use, is logged,
            // and the SCO flag is then not set.
            try
            {
                if (posConfiguration.Sco != null)
                {
                    // Ports, agent IP and password are copied into fields before the model check,
                    // so both paths use the same values.
                    PORT_MAIN = posConfiguration.Sco.PortScoMain;
                    PORT_CANCEL = posConfiguration.Sco.PortScoCancel;
                    PORT_POSEVENTS = posConfiguration.Sco.PortScoPosEvents;
                    PORT_CANCELPOSEVENTS = posConfiguration.Sco.PortScoCancelPosEvents;
                    IP_ADDRESS = posConfiguration.Server.AgentIp;
                    PASSWORD_SCO = posConfiguration.Sco.ScoPassword;

                    string pasrser = string.Empty;

                    this.TopMost = false;
                    try
                    {
                        // A missing model makes ToUpper throw. The model then becomes empty and
                        // takes the non-NCR path.
                        pasrser = posConfiguration.Sco.ScoModel.ToUpper();
                    }
                    catch
                    {
                        pasrser = string.Empty;
                    }

                    if (pasrser == "NCR")
                    {
                        // The NCR path checks only the main port, which must lie between 1 and
                        // 65095.
                        if (PORT_MAIN < 1 || PORT_MAIN > 65095)
                        {
                            MessageBox.Show("SCO-NCR configuration is not valid /check main port/!");
                            return;
                        }

                        ScoListener = new MITAVEL.ScoListener(PORT_MAIN, IP_ADDRESS);
                        NcrOnStart();

                        SCO.Configuration.SetValueSCO(true);
                    }
                    else
                    {
                        // The other path needs all four ports in the same range. Any port outside
                        // it shows a message and stops the start without setting the SCO flag.
                        if (PORT_MAIN < 1 || PORT_MAIN > 65095
                            || PORT_CANCEL < 1 || PORT_CANCEL > 65095
                            || PORT_POSEVENTS < 1 || PORT_POSEVENTS > 65095
                            || PORT_CANCELPOSEVENTS < 1 || PORT_CANCELPOSEVENTS > 65095)
                        {
                            MessageBox.Show("SCO configuration not valid!");
                            return;
                        }

                        // IPAddress.Parse throws on a malformed address, and the outer catch logs
                        // it.
                        ipPointMain = new IPEndPoint(System.Net.IPAddress.Parse(IP_ADDRESS), PORT_MAIN);
                        ipPointCancel = new IPEndPoint(System.Net.IPAddress.Parse(IP_ADDRESS), PORT_CANCEL);
                        ipPointPosEvents = new IPEndPoint(System.Net.IPAddress.Parse(IP_ADDRESS), PORT_POSEVENTS);
                        ipPointCancelPosEvents = new IPEndPoint(System.Net.IPAddress.Parse(IP_ADDRESS), PORT_CANCELPOSEVENTS);

                        ipPoints = new IPEndPoint[4] { ipPointMain, ipPointCancel, ipPointPosEvents, ipPointCancelPosEvents };
                        nwStream = new NetworkStream[4] { null, null, null, null };

                        transactionCollectionSCO = new SCO.TransactionCollectionSCO();

                        TcpServerListenerMAIN = new TcpListener(ipPoints[0]);
                        TcpServerListenerMAIN.Start();

                        byte[] buffer = null;
                        // The lambda reads nwStream[0] and TcpClientListenerMAIN when the thread
                        // runs, not when it is created. The main and cancel ports share
                        // ListenerMainCancel.
                        Thread listenerMainWorker = new Thread(() => ListenerMainCancel(TcpServerListenerMAIN, nwStream[0], buffer, ipPoints[0].Port, TcpClientListenerMAIN));
                        listenerMainWorker.Start();

                        TcpServerListenerCANCEL = new TcpListener(ipPoints[1]);
                        TcpServerListenerCANCEL.Start();

                        byte[] buffer1 = null;
                        Thread listenerCancelWorker = new Thread(() => ListenerMainCancel(TcpServerListenerCANCEL, nwStream[1], buffer1, ipPoints[1].Port, TcpClientListenerCANCEL));
                        listenerCancelWorker.Start();

                        TcpServerListenerPOSEVENTS = new TcpListener(ipPoints[2]);
                        TcpServerListenerPOSEVENTS.Start();
                        // The POS-events listener uses writeWhileListener instead of
                        // ListenerMainCancel.
                        Thread listenerWriteAllWorker = new Thread(() => writeWhileListener(TcpServerListenerPOSEVENTS));
                        listenerWriteAllWorker.Start();

                        // The SCO flag is set only after all listeners and threads have started
                        // without throwing.
                        SCO.Configuration.SetValueSCO(true);
                    }

                }
            }
            catch (Exception err)
            {
                Logger.Log.Error("SCO server start failed", err);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here, and the base form handles the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
