using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Sockets;
using Albeno.Pos.Discounts;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Graphics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Management;
using System.Reflection;
using Albeno.Displays;
using Albeno.Fiscal;
using Albeno.Pos.Hosts;
using System.Linq;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Albeno.Commons.Binary;
using Newtonsoft.Json.Linq;

namespace Albeno.Pos.UI.Forms
{
    partial class Master
    {
#if DUPLICATE // buffer is built from Master.Kpos2BillAndCardServerPayment.cs
        Albeno.Pos.UI.Forms.Base buffer = null;
#endif
#if DUPLICATE // fiscal is built from Master.Kpos2BillAndCardServerPayment.cs
        Albeno.Pos.Devices.IFiscal fiscal;
#endif
#if DUPLICATE // host is built from Master.Kpos2BillAndCardServerPayment.cs
        readonly Host host;
#endif
#if DUPLICATE // receiptModifiersManager is built from Master.Kpos2BillAndCardServerPayment.cs
        readonly Albeno.Pos.Discounts.ReceiptModifiersManager receiptModifiersManager;
#endif
#if DUPLICATE // loyaltyCardValidator is built from Master.Kpos2BillAndCardServerPayment.cs
        ILoyaltyCardValidator loyaltyCardValidator;
#endif
#if DUPLICATE // secondaryDisplay is built from Master.Kpos2BillAndCardServerPayment.cs
        ISecondaryDisplay secondaryDisplay;
#endif
        /*************************************************************************** BEG NCR SCO SERIALPORT *************************************/
        int ncrDepth = 0;
#if DUPLICATE // PORT_MAIN and PORT_CANCEL are built from Master.cs (Master.NcrScoServerStartupAndTotals.cs sets them from the setup)
        int PORT_MAIN = Statup.PortMain;
        int PORT_CANCEL = Statup.PortCancel;
#endif
        NetworkStream[] nwStream = null;
        System.Net.Sockets.TcpClient TcpClientListenerPOSEVENTS;
#if DUPLICATE // Fiscal is built from Master.GiftCardAndSelfScanButtons.cs
        public Albeno.Pos.Devices.IFiscal Fiscal
        {
            get { return fiscal; }
        }
#endif

        Albeno.Pos.SCO.TransactionCollectionSCO transactionCollectionSCO;
        /*************************************************************************** END NCR SCO SERIALPORT *************************************/
        /******************************************************* NCR SCO EVENT LOG ***************************************/

        public void processJSONCancelPort(NetworkStream stream, string message, TcpClient tcpClient)
        {
            this.BeginInvoke(new Action<string>(LogMe), System.Environment.NewLine+"........................................" + System.Environment.NewLine + "   CANCEL ... >>>:" + message);
        }

        public void processJSONCancelPosEventPort(NetworkStream stream, string message, TcpClient tcpClient)
        {
            this.BeginInvoke(new Action<string>(LogMe), System.Environment.NewLine+"........................................" + System.Environment.NewLine + "   CANCEL POS EVENT... >>>:" + message);
        }

        public void LogMe(string xmessage)
        {
        }
        public void LogMeJSON(string xmessage)
        {
        }


        public void ModifierSCO()
        {
            // Reapplies the receipt modifiers, then repaints so the changes show.
            receiptModifiersManager.Modify();
            this.Refresh();
        }

        public void LogOff()
        {
            this.Refresh();
            // Logs off only when the receipt is empty and nothing is on hold; otherwise it only
            // repaints and the user stays logged on.
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                digitsStart.OnDelete();
                Ptr = 0;

                fiscal.Display(Strings.List[117]);
                secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                groupsMaster.List = null;
                receiptsMaster.Clear();

                IdleManagerContext.Current.Stop();
                pageStart.BringToFront();

                // Groups are cleared before the user is dropped, because host.User is null
                // afterwards.
                host.User.Groups.Clear();
                host.User = null;
                // EftLogoff runs on the UI thread, and this call waits for it to finish.
                this.Invoke((MethodInvoker)delegate
                {
                    EftLogoff();
                });
            }
        }



        /// <summary>
        /// Off the UI thread, the action is queued with BeginInvoke and this returns at once, so
        /// the listener keeps reading while the handler waits for the UI thread. On the UI thread
        /// it runs inline.
        /// </summary>
        private void ExecuteSecure(Action a)
        {
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(a);
                return;
            }
            a();
        }
        /// <summary>
        /// A message is its JSON's length in characters, a newline and the JSON ("57\n{...}"), as
        /// the till frames its own. After a first read of bytesRead bytes into buffer, this reads
        /// on until the JSON has that many characters, so a message split over several TCP
        /// segments is whole. Text without such a prefix is left as the first read gave it.
        /// Returns the count of bytes in buffer.
        /// </summary>
        private static int ReadRestOfMessage(System.Net.Sockets.NetworkStream stream, ref byte[] buffer, int bytesRead)
        {
            int newline = Array.IndexOf(buffer, (byte)'\n', 0, bytesRead);
            int length;
            if (newline < 0 || !int.TryParse(System.Text.Encoding.ASCII.GetString(buffer, 0, newline), out length))
            {
                return bytesRead;
            }
            // Each missing character is at least one byte, so reading that many bytes never takes
            // bytes of the next message.
            int missing;
            while ((missing = length - System.Text.Encoding.UTF8.GetCharCount(buffer, newline + 1, bytesRead - newline - 1)) > 0)
            {
                if (buffer.Length < bytesRead + missing)
                {
                    Array.Resize(ref buffer, bytesRead + missing);
                }
                int read = stream.Read(buffer, bytesRead, missing);
                if (read == 0)
                {
                    break;
                }
                bytesRead += read;
            }
            return bytesRead;
        }

        /// <summary>
        /// Serves one client per listener. It reads until the peer closes, a read fails or the
        /// stream can't be read, then stops the listener and, outside the debugger, restarts the
        /// whole application.
        /// </summary>
        private void ListenerMainCancel(System.Net.Sockets.TcpListener TcpListener, System.Net.Sockets.NetworkStream nwStream, byte[] buffer, int portno, System.Net.Sockets.TcpClient TcpClientListener)
        {
            {
                var returndata = string.Empty;
                TcpClientListener = TcpListener.AcceptTcpClient();
                bool IsRunning = true;
                while (IsRunning)
                {
                    try
                    {
                        nwStream = TcpClientListener.GetStream();

                        if (nwStream.CanRead)
                        {
                            if (buffer != null)
                            {
                                Array.Clear(buffer, 0, buffer.Length);
                            }
                            buffer = new byte[TcpClientListener.ReceiveBufferSize];
                            // Read blocks until bytes arrive. A message split over several reads
                            // is read on to the length its prefix gives, and handed on whole.
                            var bytesRead = ReadRestOfMessage(nwStream, ref buffer, nwStream.Read(buffer, 0, TcpClientListener.ReceiveBufferSize));
                            returndata = System.Text.Encoding.UTF8.GetString(buffer, 0, bytesRead);
                        }
                        else
                        {
                            TcpClientListener.Close();
                            nwStream.Close();
                            IsRunning = false;
                        }
                        var currentData = returndata;
                        if (portno == PORT_MAIN)
                        {
                            ExecuteSecure(() =>
                            {
                                processJSONMainPort(nwStream, currentData, TcpClientListener);
                            });
                        }
                        else if (portno == PORT_CANCEL)
                        {
                            ExecuteSecure(() =>
                            {
                                processJSONCancelPort(nwStream, currentData, TcpClientListener);
                            });
                        }

                        // A zero-byte read means the peer closed the connection. The empty message
                        // was already dispatched above, so the handler gets one empty string
                        // before the loop ends.
                        if (returndata.Length == 0)
                        {
                            TcpClientListener.Close();
                            IsRunning = false;
                        }
                    }
                    catch
                    {
                        IsRunning = false;
                    }

                }
            }

            // No new client is accepted after this point, which is why the process restarts below.
            TcpListener.Stop();

            if (!Debugger.IsAttached)
            {
                try
                {

                    try
                    {
                        int idProcesa = Process.GetCurrentProcess().Id;

                        // Invoke waits for the UI thread to launch RestarterSCO.exe with this
                        // process id as its argument, so the process is killed only after the
                        // restarter has started. Any failure is swallowed and the process keeps
                        // running without a listener.
                        this.Invoke((MethodInvoker)delegate
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                            {
                                FileName = Application.StartupPath + "\\RestarterSCO.exe",
                                Arguments = idProcesa.ToString()
                            });
                        });

                        Process rest = Process.GetProcessById(idProcesa);
                        rest.Kill();
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
            }

          
        }
        private void writeWhileListener(System.Net.Sockets.TcpListener TcpListener)
        {
            var returndata = string.Empty;
            // Blocks until one client connects; that client is kept for POS events.
            TcpClientListenerPOSEVENTS = TcpListener.AcceptTcpClient();
        }

       


        private void RemoveLoyaltyCardValidatorCoupons()
        {
            if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers.Count > 0)
            {

                IList<string> removingBarCodeCoupons = new List<string>();

                

                // Only offers whose barcode is currently on the receipt are removed.
                foreach (BarcodeDiscountLoyaltyOffer discount in loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers)
                {
                    if (receiptsMaster.Receipt.BarcodeCoupons.Contains(discount.Barcode))
                    {
                        removingBarCodeCoupons.Add(discount.Barcode);
                    }
                }

                foreach (string discount in removingBarCodeCoupons)
                {
                    Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, discount);
                    foreach (ReceiptItem item in receiptsMaster.Receipt.Items)
                    {
                        // Receipt items that carry the removed barcode as a coupon are also
                        // deactivated.
                        if (item.Fiscal.BarKod == discount)
                        {
                            if (item.ItemStatusType == ReceiptItemStatusType.Coupon)
                            {
                                this.OnDeactivateCoupon(item.Fiscal.BarKod, item.ItemStatusType);
                            }
                        }
                    }
                }
                // The draft is rebuilt once, after all removals.
                ReceiptDraftBuilder(BillClosingType.NormalPreview);
            }
        }
      

        readonly HashSet<string> rejectedOnlineCoupons = new HashSet<string>();

        private void AddLoyaltyCardValidatorCoupons()
        {
            // Coupons are added only while the receipt total is positive. With no offers, nothing
            // changes and no message is shown.
            if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers.Count > 0 && receiptsMaster.Receipt.Total > 0)
            {
                string poruka = String.Empty;
                string grskp = String.Empty;
                foreach (BarcodeDiscountLoyaltyOffer discount in loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers)
                {
                    // A fresh collection for each offer; KUPONI records an accepted barcode into
                    // this instance.
                    transactionCollectionSCO = new SCO.TransactionCollectionSCO();
                    // Barcodes in rejectedOnlineCoupons are skipped and left out of the message.
                    if (!rejectedOnlineCoupons.Contains(discount.Barcode))
                    {
                        if (!receiptsMaster.Receipt.BarcodeCoupons.Contains(discount.Barcode))
                        {
                            grskp = KUPONI(discount.Barcode);
                            if (String.IsNullOrEmpty(grskp))
                            {
                                grskp = "uspešno prihvaćen";
                            }
                            poruka= poruka + "Kupon: " + discount.Barcode + " (" + grskp + ")" + Environment.NewLine;
                        }
                        else
                        {
                            // The coupon is already on the receipt, so it is reported as accepted
                            // without being entered again.
                            poruka = poruka + "Kupon: " + discount.Barcode + " (" + "uspešno prihvaćen" + ")" + Environment.NewLine;
                        }
                    }
                }

                if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableMessageUsedCouponsViaService))
                {
                    if (!String.IsNullOrEmpty(poruka))
                    {
                        // The alert is half the primary screen wide and 200 high, e.g. 960 x 200
                        // on a 1920-pixel screen.
                        MessageAlert.Show(this, poruka, Colors.Black, Colors.GrayLight, Colors.GrayLight, Colors.Red, Fonts.Bold10, new Size((int)((float)System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 0.50f), 200), ContentAlignment.MiddleCenter, true);
                    }
                }

                    ReceiptDraftBuilder(BillClosingType.NormalPreview, true, false);
                digitsMaster.OnReset();
                this.Refresh();

            }
        }

        private string KUPONI(string barkodkupon)
        {
            string error = string.Empty;
            // Invoke blocks until the delegate has run on the UI thread, so error is set before it
            // is returned. An empty error means the coupon was accepted.
            this.Invoke((MethodInvoker)delegate
            {
                var coupons = new BarcodeCoupons(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, host.User.Point.BarcodeBillFixedPart, logOnPos, receiptsMaster);
                error = coupons.OnEnterSCO(barkodkupon);
                if (error.Length == 0)
                {
                    // transactionCollectionSCO must already be set; the caller creates a new one
                    // for each offer.
                    transactionCollectionSCO.setbarcodecoupon(barkodkupon);
                }
                receiptsMaster.Invalidate();
            });

            return error;
        }
        private string VAUCER(List<PaymentTypeSCO> paymentTypeSCO, string barkodkupon )
        {
            string error = string.Empty;
            this.Invoke((MethodInvoker)delegate { 
            Paids at = PaymentChequeSCO(paymentTypeSCO, barkodkupon);
            error = at.ERROR_SCO;
            });
            return error;

        }


        SCO.NcrScoItemCollection ncrScoItemCollection = new SCO.NcrScoItemCollection();

        List<int> lastTotalsExpectedCardAmounts = new List<int>();
        private void NscScoReseter()
        {
            // Resets per-transaction state, including the rejected list, so a coupon rejected here
            // can be tried again in the next transaction.
            lastTotalsExpectedCardAmounts.Clear();
            rejectedOnlineCoupons.Clear();
            // A failure while removing the coupon is swallowed so the collection is still cleared.
            try
            {
                if (ncrScoItemCollection.BARCODE_COUPON.Length > 0)
                {
                    Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, ncrScoItemCollection.BARCODE_COUPON);
                }
            }
            catch { }
            ncrScoItemCollection.Clear();
        }

        /// <summary>
        /// ncrDepth counts calls still on the stack. A value above 1 means a message arrived before
        /// an earlier one finished; this is logged with the stack trace. The finally block restores
        /// the count even when processNCRCore throws.
        /// </summary>
        public void processNCR(NetworkStream stream, string message, TcpClient tcpClient)
        {
            ncrDepth++;
            try
            {
                if (ncrDepth > 1)
                {
                    Logger.Log.WarnFormat("NCR RE-ENTRANCY depth={0}, msg={1}{2}{3}", ncrDepth, message, Environment.NewLine, Environment.StackTrace);
                }
                processNCRCore(stream, message, tcpClient);
            }
            finally
            {
                ncrDepth--;
            }
        }

    }
}
