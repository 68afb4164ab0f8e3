/*
 * Part of the Master form that reads messages from TCP clients, hands them to port-specific
 * handlers on the UI thread, and applies or withdraws loyalty-card barcode coupons on the current
 * receipt. ListenerMainCancel accepts one client and reads messages until the stream ends or
 * fails, passing each through ExecuteSecure. It then stops the listener and, without a debugger,
 * starts RestarterSCO.exe with the current process id and kills this process. The coupon methods
 * share loyaltyCardValidator's offer list and receiptsMaster.Receipt.BarcodeCoupons:
 * AddLoyaltyCardValidatorCoupons sends each offer not yet on the receipt through KUPONI, and
 * RemoveLoyaltyCardValidatorCoupons withdraws offers already on it. LogOff resets the form only
 * when the receipt is empty and nothing is held.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;

using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Dialogs;
using Albeno.Pos.UI.Graphics;
using Albeno.Pos.Accounts;
using Albeno.Pos.Pictorials;
using Albeno.Pos.Hosts;
using Albeno.Pos.Extensions;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Commons.Threading;
using Albeno.Pos.Currencies;
using Albeno.Pos.Login;
using Albeno.Pos.SaleManager;
using Albeno.Pos.Receipts;
using Albeno.Pos.ConfigurationHelpers;
using Albeno.Pos.Messengers;
using Albeno.Pos.IO;
using Albeno.Pos.IO.Talkers;
using Albeno.Pos.Fonts;
using Albeno.Pos.UI.ImagingScanners;
using Albeno.Pos.Fiscal;
using Albeno.Pos.ConfigurationHelpers.POS;
using Albeno.Pos.ConfigurationHelpers.IO.TCP;
using Albeno.Pos.ConfigurationHelpers.POS.PaidData;
using Albeno.Pos.SCO;
using Newtonsoft.Json;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Pos.UI.Pesaging;
using Albeno.Pos.UI.UPC;
using Albeno.Pos.Configuration;
using Albeno.Pos.DAO;
using Albeno.Configuration;
using Albeno.Pos.ProfitApp.Configuration;
using Albeno.Pos.ExecutionFile;
using Albeno.Pos.POS;
using Albeno.Pos.EkasaKlase.IZLAZ.FProcessor;
using Albeno.Pos.ESIR_SYVEREL;
using Albeno.Pos.Web.Hubies.FiscalProcessor;
using Albeno.Pos.Loyalty.SeniorCard;
using Albeno.Pos.Profit;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Documents;
using Albeno.Pos.Services.Hubies.FiscalProcessor;
using Albeno.Web.LocalService;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        /// <summary>
        /// Posts LogMe asynchronously with a separator line and the raw message; the stream and
        /// client are not used, and since LogMe's body is empty nothing is written.
        /// </summary>
        public void processJSONCancelPort(NetworkStream stream, string message, TcpClient tcpClient)
        {
            this.BeginInvoke(
             new Action<string>(LogMe),
             Environment.NewLine + "........................................" + Environment.NewLine + "   CANCEL ... >>>:" + message
             );

        }
        /// <summary>
        /// Same pattern as processJSONCancelPort with a different label; nothing reads the stream
        /// or replies to the client.
        /// </summary>
        public void processJSONCancelPosEventPort(NetworkStream stream, string message, TcpClient tcpClient)
        {
            this.BeginInvoke(
              new Action<string>(LogMe),
              Environment.NewLine + "........................................" + Environment.NewLine + "   CANCEL POS EVENT... >>>:" + message
              );
        }
        /// <summary>
        /// Both loggers take a message and do nothing with it; callers reach LogMe through
        /// BeginInvoke.
        /// </summary>
        public void LogMe(string xmessage) { }
        public void LogMeJSON(string xmessage) { }

        /// <summary>
        /// Applies pending receipt modifiers, then repaints so the changed lines show at once.
        /// </summary>
        public void ModifierSCO()
        {
            receiptModifiersManager.Modify();
            this.Refresh();
        }
        public void LogOff()
        {
            MethodInvoker action = null;
            this.Refresh();
            // With items on the receipt or any held receipt the call does nothing, so a cashier
            // cannot be logged off mid-sale.
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                digitsStart.OnDelete();
                Ptr = 0;
                fiscal.Display(Albeno.Pos.Strings.List[117]);
                // Only the first of the seven text arguments is filled; the rest are cleared.
                secondaryDisplay.Display(Albeno.Pos.Strings.List[117], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                groupsMaster.List = null;
                receiptsMaster.Clear();
                IdleManagerContext.Current.Stop();
                pageStart.BringToFront();
                // The user's groups are cleared before the reference is dropped, since after the
                // next line they can no longer be reached through host.
                host.User.Groups.Clear();
                host.User = null;

                if (action == null)
                    action = () =>
                    {
                        EftLogoff();
                    };
                // Invoke is synchronous, so EftLogoff has finished before LogOff returns.
                this.Invoke(action);
            }
        }

        /// <summary>
        /// Off the UI thread the action is queued with BeginInvoke and the caller returns without
        /// waiting, so a socket loop is not held up by a slow handler; exceptions from a queued
        /// action surface on the UI thread, not here. On the UI thread it runs inline.
        /// </summary>
        private void ExecuteSecure(Action a)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(a);
                return;
            }

            a();
        }
        /// <summary>
        /// Blocks until one client connects; the client, stream and buffer passed in are replaced,
        /// so their incoming values do not matter.
        /// </summary>
        private void ListenerMainCancel(TcpListener TcpListener, NetworkStream nwStream, byte[] buffer, int portno, TcpClient TcpClientListener)
        {
            bool animation = true;

            string returndata = string.Empty;
            TcpClientListener = TcpListener.AcceptTcpClient();

            animation = true;
            while (animation)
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
                        // A fresh buffer of ReceiveBufferSize is allocated for every message. A
                        // message split over several reads is read on to the length its prefix
                        // gives.
                        buffer = new Byte[TcpClientListener.ReceiveBufferSize];
                        // The first Read gives the size of the first chunk; ReadRestOfMessage
                        // receives it with the buffer by ref, so it can hand back a larger buffer,
                        // and the total it returns is the byte count decoded below.
                        int bytesRead = ReadRestOfMessage(nwStream, ref buffer, nwStream.Read(buffer, 0, (int)TcpClientListener.ReceiveBufferSize));
                        returndata = Encoding.UTF8.GetString(buffer, 0, bytesRead);

                    }
                    else
                    {
                        TcpClientListener.Close();
                        nwStream.Close();
                        animation = false;
                    }

                    // Each message is copied into its own local so the queued lambda keeps that
                    // value even though returndata changes on the next pass.
                    string message = returndata;
                    // Only PORT_MAIN and PORT_CANCEL are dispatched; on any other port messages
                    // are read and dropped.
                    if (portno == PORT_MAIN)
                    {
                        Action act = () => processJSONMainPort(nwStream, message, TcpClientListener);
                        ExecuteSecure(act);
                    }
                    else if (portno == PORT_CANCEL)
                    {
                        Action act = () => processJSONCancelPort(nwStream, message, TcpClientListener);
                        ExecuteSecure(act);
                    }


                    // A zero-byte read means the peer closed; that empty message has already been
                    // dispatched above before the loop ends here.
                    if (returndata.Length == 0)
                    {
                        TcpClientListener.Close();
                        animation = false;
                    }
                }
                catch
                {
                    // Any exception while reading or queuing ends the loop and falls through to
                    // the shutdown below.
                    animation = false;
                }

            }
            // Stopping the listener refuses further clients. Outside a debugger the restart helper
            // is started on the UI thread with this process id as its argument, then this process
            // kills itself; every failure there is swallowed. Under a debugger the process stays
            // up with the listener stopped.
            TcpListener.Stop();
            if (!Debugger.IsAttached)
            {
                try
                {
                    try
                    {
                        int idProcesa = Process.GetCurrentProcess().Id;
                        this.Invoke(new MethodInvoker(() => Process.Start(new ProcessStartInfo() { FileName = Application.StartupPath + "\\RestarterSCO.exe", Arguments = idProcesa.ToString() })));
                        Process TekuciProces = Process.GetProcessById(idProcesa);
                        TekuciProces.Kill();
                    }
                    catch { }
                }
                catch
                {
                }
            }


        }
        /// <summary>
        /// Blocks until a client connects and stores it in TcpClientListenerPOSEVENTS, replacing
        /// any client held before.
        /// </summary>
        private void writeWhileListener(TcpListener TcpListener)
        {
            TcpClientListenerPOSEVENTS = TcpListener.AcceptTcpClient();
        }
        private void RemoveLoyaltyCardValidatorCoupons()
        {
            // The null and count checks cover every link of the chain, so no card or an empty
            // offer list does nothing.
            if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers.Count > 0)
            {
                // Offers that are on the receipt are collected first and removed afterwards. For
                // example, offers A, B, C against receipt coupons B, D remove only B; D is left
                // alone.
                IList<string> _removed_coupons = new List<string>();
                foreach (BarcodeDiscountLoyaltyOffer coupon in loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers)
                    if (this.receiptsMaster.Receipt.BarcodeCoupons.Contains(coupon.Barcode))
                        _removed_coupons.Add(coupon.Barcode);

                foreach (string _removed_coupon in _removed_coupons)
                {
                    Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, _removed_coupon);

                    // Every item with that fiscal barcode and Coupon status is deactivated; items
                    // with the same barcode but another status are kept.
                    foreach (ReceiptItem _receiptItem in this.receiptsMaster.Receipt.Items)
                        if (_receiptItem.Fiscal.BarKod == _removed_coupon && _receiptItem.ItemStatusType == ReceiptItemStatusType.Coupon)
                            OnDeactivateCoupon(_receiptItem.Fiscal.BarKod, _receiptItem.ItemStatusType);
                }
            }
        }
        private void AddLoyaltyCardValidatorCoupons()
        {
            if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers != null && loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers.Count > 0)
            {
                // Collects one report line per offer for the summary dialog.
                String KuponiGreske = string.Empty;
                string error = null;
                foreach (BarcodeDiscountLoyaltyOffer coupon in loyaltyCardValidator.LoyaltyCardInfoResponse.BarcodeDiscountLoyaltyOffers)
                {
                    // A fresh collection is made for every offer, so after the loop the field
                    // holds only the one made for the last offer.
                    transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();
                    // New offers go through KUPONI, and an empty error is reported as accepted.
                    // Offers already on the receipt are reported as accepted without calling it.
                    // For example, X already present, Y accepted and Z rejected give two accepted
                    // lines and one carrying Z's error text.
                    if (!this.receiptsMaster.Receipt.BarcodeCoupons.Contains(coupon.Barcode))
                    {
                        error = KUPONI(coupon.Barcode);
                        if (string.IsNullOrEmpty(error))
                        {
                            error = "uspešno prihvaćen";
                        }
                        KuponiGreske += string.Format("Kupon: {0} ({1}){2}", coupon.Barcode, error, Environment.NewLine);
                    }
                    else
                    {
                        KuponiGreske += string.Format("Kupon: {0} ({1}){2}", coupon.Barcode, "uspešno prihvaćen", Environment.NewLine);

                    }
                }
                // The summary appears only when the point enables
                // EnableMessageUsedCouponsViaService; the dialog is half the primary screen wide,
                // for example 960 pixels on a 1920-pixel screen, and 200 high.
                if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableMessageUsedCouponsViaService))
                {
                    if (!string.IsNullOrEmpty(KuponiGreske))
                    {
                        MessageAlert.Show((IWin32Window)this, KuponiGreske,
                             Colors.Black,
                             Colors.GrayLight,
                             Colors.GrayLight,
                             Colors.Red,
                             Albeno.Pos.UI.Graphics.Fonts.Bold10,
                               new Size((int)((Screen.PrimaryScreen.Bounds.Width) * 0.5), 200),
                             ContentAlignment.MiddleCenter,
                             true);
                    }
                }

                // Digit entry is reset and the form repainted whether or not the dialog was shown.
                digitsMaster.OnReset();
                this.Refresh();
            }
        }
        /// <summary>
        /// Runs the coupon entry on the UI thread through synchronous Invoke; error is set inside
        /// the delegate and read only after Invoke returns.
        /// </summary>
        private String KUPONI(String barkodkupon)
        {
            String error = String.Empty;
            this.Invoke(new MethodInvoker(() =>
            {
                BarcodeCoupons a = new BarcodeCoupons(receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, host.User.Point.BarcodeBillFixedPart, logOnPos, receiptsMaster);
                error = a.OnEnterSCO(barkodkupon);
                // An empty error means the coupon was taken, and only then is the barcode recorded
                // in transactionCollectionSCO; the receipt view is invalidated either way.
                if (error.Length == 0)
                {
                    this.transactionCollectionSCO.setbarcodecoupon(barkodkupon);
                }


                this.receiptsMaster.Invalidate();
            }));
            return error;
        }
        /// <summary>
        /// Same synchronous pattern as KUPONI: PaymentChequeSCO runs on the UI thread and its
        /// ERROR_SCO text is returned.
        /// </summary>
        private String VAUCER(List<PaymentTypeSCO> paymentTypeSCO, String barkodkupon)
        {
            String error = String.Empty;
            this.Invoke(new MethodInvoker(() =>
            {
                Paids vauceri = PaymentChequeSCO(paymentTypeSCO, barkodkupon);
                error = vauceri.ERROR_SCO;
            }));
            return error;
        }


        private void NscScoReseter()
        {
            // Any exception while removing the coupon is ignored so that the item collection is
            // still cleared below.
            try
            {
                if (this.ncrScoItemCollection.BARCODE_COUPON.Length > 0)
                    Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, this.receiptsMaster.Receipt.BarcodeCoupons, this.ncrScoItemCollection.BARCODE_COUPON);
            }
            catch { }

            this.ncrScoItemCollection.Clear();
        }
    }
}
