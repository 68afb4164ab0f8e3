/*
 * Shows and edits the sale in progress as one Windows Forms control. It owns the active Receipt, a
 * ReceiptManager that keeps one shared ReceiptRecord per Ptr, price flag and price, and a queue of
 * parked receipts. The add paths create or reuse a record, recompute its discount from the
 * combined count and append or merge a ReceiptItem; they then recompute the total from scratch and
 * raise CurrentChanged and DisplayEvent, while voiding keeps the row and stamps a user on it. Box,
 * Box1, Box2, Draft and Basket turn the same rows into snapshots for other parts of the program.
 * Painting and navigation follow one of two modes chosen by InitializeConfiguration: a manual mode
 * scrolled by scrollOffset with on-screen arrow buttons, and a default mode that pages by leader
 * and switches layout when IS_Enabled changes. OnReceiptsInitFinished must run before OnLogon or
 * OnLogoff, and AcceptorsManager must be set before Hold handles coupons or restores a parked
 * receipt.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Kpos2;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.Configuration;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using Albeno.Commons.Binary;
using Albeno.Pos.UI;
using System.IO;
using Albeno.Pos.SCO;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.ProfitApp;
using log4net;
using Newtonsoft.Json;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Formats = Albeno.Pos.UI.Graphics.Formats;
    using Pens = Albeno.Pos.UI.Graphics.Pens;
    using Host = Albeno.Pos.Hosts.Host;
    using Point = System.Drawing.Point;
    using TradeItem = Albeno.Pos.Devices.TradeItem;

    /// <summary>
    /// Draws the receipt list and holds all of its mutable state. The selected row index current,
    /// the page start leader and the manual scrollOffset are kept in step by the methods that add,
    /// remove or navigate rows. The control also implements the non-item contract through
    /// AddNonItem and VoidNonItems.
    /// </summary>
    internal class Receipts : Control, IReceiptsNonItemManager
    {
        /// <summary>
        /// Upper bound on the receipt total, checked before anything is added. Example: a total of
        /// 99,999,990.00 plus a new line of 20.00 gives 100,000,010.00, which is not below the
        /// border, so LimitTotal is raised and nothing is added.
        /// </summary>
        private const decimal totalBorder = 100000000M;

        /// <summary>
        /// Index into receipt.Items of the selected row, or -1 when nothing is selected. Delete,
        /// Off, the paint methods and the position counter all read it, so it must stay within the
        /// item list whenever the list is not empty.
        /// </summary>
        private int current = -1;

        /// <summary>
        /// Selection saved by OnEnabledChanged when IS_Enabled turns on. It is copied back into
        /// current when IS_Enabled turns off again, so browsing the list while enabled does not
        /// lose the position used in sale mode.
        /// </summary>
        private int current2 = -1;

        [Browsable(false)]
        [DefaultValue(null)]
        public CartContext Context { get; private set; }

        /// <summary>
        /// Turns on the service status indicator only when the department setting read from the
        /// database is the text "1" and a URL was given. In that case it starts the background
        /// checker and listens for its status events. Errors from either step are swallowed, so the
        /// indicator simply stays off.
        /// </summary>
        public void WebServiceStatusChecker(IPosConfiguration posconfiguration, CompanyData company, string url)
        {
            IPosConfiguration pos = posconfiguration;
            // The scalar result is compared as trimmed text below. A null result makes ToString
            // throw inside the first try block, which leaves isWebServiceAccessIndicator at its
            // earlier value.
            object data = Sql.VratiPodatakExecuteText("select hubie.[dbo].[fn_GetOrgJedinicaPodatak] (1, " + company.DepartmentId + ", 4202)", pos.Server);


            Logger.Log.Info("Getting info for department configuration (regarding web service accessibility).");

           
            try
            {
                // Both conditions are needed: an empty URL keeps the indicator off even when the
                // setting is "1".
                isWebServiceAccessIndicator = data.ToString().Trim() == "1" && url.Length > 0;
            }
            catch
            {
            }
            try
            {
                if (isWebServiceAccessIndicator)
                {
                    // The checker reports state changes through CheckWebService. The handler feeds
                    // each report into the eventCheckedWebService setter, which recolours the bars
                    // and repaints.
                    checkServiceAccess = CheckServiceAccess.getCheckServiceAccess(null, url); 
                    checkServiceAccess.CheckWebService += new EventHandler<CheckServiceAccess.EventCheckedWebService>(checkServiceAccess_CheckWebService);
                    checkServiceAccess.startThreadWebService();
                    
                }
               
            }
            catch
            {
            }
           
        }

        /// <summary>
        /// Parked receipts. Hold appends to the end and restores from index 0, so the oldest parked
        /// receipt comes back first. The count is capped by holdsMaxCount and also picks the hold
        /// icon drawn in the header.
        /// </summary>
        private readonly ReceiptCollection holds = new ReceiptCollection();

        /// <summary>
        /// Index of the first row on the visible page in default mode, or -1 when there is no page.
        /// It is always set through Leader, so it is a multiple of rows; OnArrowDefault and the
        /// default mouse handling do nothing while it is -1.
        /// </summary>
        private int leader = -1;

        /// <summary>
        /// The active receipt. Whenever it is replaced (by Hold), manager must be rebuilt on the
        /// new instance, because ReceiptManager is constructed around a specific receipt.
        /// </summary>
        private Albeno.Pos.Receipt receipt = new Albeno.Pos.Receipt();

        /// <summary>
        /// Pixel height of one painted row, set by CalculateSize. Rows start at y = 42 + height *
        /// i, and mouse clicks in default mode are mapped back to rows by dividing by it.
        /// </summary>
        private float height;

        /// <summary>
        /// Left edge of the service indicator bars, reset to Width - 30 at each paint so that the
        /// bars stay at the right edge after a resize.
        /// </summary>
        private int X;

        private CheckServiceAccess checkServiceAccess;

        /// <summary>
        /// Caption of the self-scan or self-checkout banner. An empty string means no banner is
        /// drawn. A non-empty caption also moves the hold icon from x = 224 to x = 314 so the two
        /// do not overlap.
        /// </summary>
        private string isSCOflag = string.Empty;
        /// <summary>
        /// Header text built by the User setter in the form "date - point name". The paint methods
        /// replace its " - " with the latest clock text.
        /// </summary>
        private String point;
        /// <summary>
        /// Fill brush for the indicator bars. This and the next three fields are only changed by
        /// the eventCheckedWebService setter, and start in the look of a working service.
        /// </summary>
        private Brush brushes = System.Drawing.Brushes.DarkSeaGreen;
        private Pen pens = System.Drawing.Pens.OliveDrab;
        private Brush brushesStatusWebServiceText = System.Drawing.Brushes.Green;
        private string statusWebServiceMessage = "";
        /// <summary>
        /// Geometry of the three indicator bars. With these values all bars end at y = 25. The tall
        /// bar starts at y = 4 and is HEIGHT - 13 = 21 high. The middle bar starts at 4 + 23 / 3 =
        /// 11 and is 21 * 2 / 3 = 14 high. The short bar starts at 4 + 22 * 2 / 3 = 18 and is 21 /
        /// 3 = 7 high.
        /// </summary>
        private int Y = 4, barWidth = 5, HEIGHT = 34, WIDTH = 30;
        private bool isWebServiceAccessIndicator = false;
        /// <summary>
        /// Measured size and position of the banner caption, set by DisplayIsSCO and
        /// DisplayIsSeflScan and used to draw the yellow box behind the caption.
        /// </summary>
        private SizeF sizef = new SizeF();
        private PointF pointF = new PointF();

        /// <summary>
        /// Number of rows that fit between the header and the footer, from CalculateSize. Leader
        /// divides by it, so it must be above zero before any leader is computed.
        /// </summary>
        int rows;

        private String user;

        /// <summary>
        /// Holds the distinct records of the active receipt. Several ReceiptItem rows can point to
        /// the same ReceiptRecord, so changes to a record's count or discount affect every row that
        /// shares it.
        /// </summary>
        ReceiptManager manager;

        private Albeno.Pos.Discounts.ReceiptModifiersManager modifiersManager;

        /// <summary>
        /// In default mode with IS_Enabled off, select chooses the layout. True draws the page that
        /// contains current; false draws the last rows ending at current. select2 is its saved
        /// copy, used the same way as current2.
        /// </summary>
        bool select, select2;

        /// <summary>
        /// Cleared by Clear and by Hold. While it is set, Hold first asks for confirmation before
        /// parking the receipt.
        /// </summary>
        private string loyaltyCustomerIdentifier;
        private string connectionString = "";
        /// <summary>
        /// Gates every Host.ReceiptRecover call in the add and void paths. When false, the list
        /// changes but no recovery entry is written.
        /// </summary>
        private bool allowReceiptRecoverLog = true;
        /// <summary>
        /// At most this many receipts may be parked. A positive argument to Hold replaces it; zero
        /// or negative keeps the current value.
        /// </summary>
        private int holdsMaxCount = 3;
        /// <summary>
        /// Cap on Items.Count plus Deleted, checked through AddsFree and Adds. The next field caps
        /// Items.Count through Capacity. SetMaxCountItems can change both.
        /// </summary>
        private int maxAddsFreeDefault240 = 240;
        private int maxCountItemsDefault250 = 250;

        private ReceiptHandlerType isselfscan;

        /// <summary>
        /// The stored string is passed on unchanged to each Host.ReceiptRecover call.
        /// </summary>
        public void PassConnectionString(string _connectionString)
        {
            connectionString = _connectionString;
        }

        public void SetAllowReceiptRecoverLog(bool _allowReceiptRecoverLog)
        {
            allowReceiptRecoverLog = _allowReceiptRecoverLog;
        }

        /// <summary>
        /// Field initializers run before this body, so displayManager already exists when
        /// CalculateSize reads its RowIndex. The paint styles work together with the empty
        /// OnPaintBackground: the paint methods clear and draw everything into one buffer.
        /// </summary>
        public Receipts()
        {
            SetStyle(ControlStyles.DoubleBuffer |
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint,
                true);
            CalculateSize();
            // The manager is built around the initial receipt. Hold rebuilds it whenever receipt
            // is swapped.
            manager = new ReceiptManager(receipt);
            // The control listens to its own MouseUp to release the pressed look of the arrow
            // buttons. The press itself is handled in OnMouseDown.
            this.MouseUp += new MouseEventHandler(Form_MouseUp);
            Context = new CartContext();
        }

        /// <summary>
        /// Manual mode only: selects the last row and scrolls it into view. On an empty list
        /// current becomes -1, and AdjustScrollToShowSelected resets the offset to 0 because the
        /// count is not above visibleCount.
        /// </summary>
        public void OnAutoFillAdjustScrollToShowSelected()
        {
            if (manual)
            {
                current = (this.Receipt.Items.Count) - 1;
                lastCurrent = current;
                AdjustScrollToShowSelected();
                Invalidate();
            }
        }

        #region Configuration


        private int btnWidth = 35;
        private int btnHeight = 35;
        private int spacing = 5;
        private int rightMargin = 5;
        /// <summary>
        /// CalculateSize overwrites this with rows, so the value 5 only holds until the first size
        /// calculation.
        /// </summary>
        private int visibleCount = 5; // Desired number of items visible at once
        /// <summary>
        /// Chooses between the manual and default paint, mouse and arrow handling. Most state
        /// changes test it to decide whether to update lastCurrent and scrollOffset or
        /// receipt.LastCurrent, select and leader.
        /// </summary>
        private bool manual;
        /// <summary>
        /// Manual-mode copy of the last selected index. The LastCurrent property returns it instead
        /// of receipt.LastCurrent when manual is true.
        /// </summary>
        private int lastCurrent = -1;

        /// <summary>
        /// Supplies the row pitch (RowIndex), per-row drawing and the total text. SetDraft replaces
        /// it; the default instance is used until then.
        /// </summary>
        IReceiptItemDisplayManager displayManager = new ReceiptItemDisplayManagerDefault();

        /// <summary>
        /// This method initializes some display properties.
        /// </summary>
        /// <param name="manual"></param>
        public void InitializeConfiguration(bool manual)
        {
            this.manual = manual;
        }

        /// <summary>
        /// This method adjusts the "scrollOffset" to make sure the selected item is visible in the list.
        /// </summary>
        private void AdjustScrollToShowSelected()
        {
            if (!manual)
                return;

            // When every row fits, the list never scrolls, whatever current is.
            if (this.receipt.Items.Count <= visibleCount)
            {
                scrollOffset = 0;
                return;
            }

            // With current -1 this sets the offset to -1, which the clamp below turns into 0.
            if (current < scrollOffset)
            {
                // Selected item is above visible area, scroll up
                scrollOffset = current;
            }
            else if (current >= scrollOffset + visibleCount)
            {
                // Selected item is below visible area, scroll down
                scrollOffset = current - visibleCount + 1;
            }

            // Ensure scrollOffset stays within bounds
            scrollOffset = Math.Max(0, Math.Min(scrollOffset, this.receipt.Items.Count - visibleCount));
        }

        /// <summary>
        /// Moves the manual selection one row up and stops at row 0 without wrapping. The offset
        /// follows only when the selection leaves the top of the view. It does not raise
        /// ArrowUpClicked; that event only comes from pressing the drawn button.
        /// </summary>
        public void GoUp()
        {
            if (!manual || this.Receipt.Items.Count == 0)
                return;
            else if (current > 0)
            {
                current--;
                if (current < scrollOffset)
                {
                    scrollOffset = current;
                }
                Invalidate(); // Redraw UI
                if (CurrentChanged != null)
                {
                    CurrentChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Moves the manual selection one row down and stops at the last row. Because current moves
        /// by one step, raising the offset by one keeps the row at the bottom. Example: offset 0,
        /// visibleCount 5, current 4 goes to 5, and 5 &gt;= 0 + 5, so the offset becomes 1.
        /// </summary>
        public void GoDown()
        {
            if (!manual || this.Receipt.Items.Count == 0)
                return;
            else if (current < this.Receipt.Items.Count - 1)
            {
                current++;
                if (current >= scrollOffset + visibleCount)
                {
                    scrollOffset++;
                }
                Invalidate(); // Redraw UI
                if (CurrentChanged != null)
                {
                    CurrentChanged(this, new EventArgs());
                }
            }
        }

        #endregion Configuration


        #region Button Drawing

        /// <summary>
        /// Hit areas of the two arrow buttons. They are recomputed in OnPaintManual only while the
        /// receipt has items; before the first such paint they are empty rectangles, so OnMouseDown
        /// never matches them.
        /// </summary>
        private Rectangle _btnUp;
        private Rectangle _btnDown;
        /// <summary>
        /// Pressed flags that make DrawArrowButton fill the button orange. OnMouseDown sets them
        /// and Form_MouseUp clears them.
        /// </summary>
        private bool _upPressed = false;
        private bool _downPressed = false;

        /// <summary>
        /// Used by the manual paint loop, GoUp, GoDown and the manual mouse row mapping.
        /// AdjustScrollToShowSelected keeps it between 0 and Items.Count - visibleCount.
        /// </summary>
        private int scrollOffset = 0;          // Index of the first visible item

        /// <summary>
        /// Draws one square button with a triangle at its centre. Example for Up with arrowSize 7:
        /// the base runs from center.X - 7 to center.X + 7 at center.Y + 3 (integer 7 / 2), and the
        /// apex is at center.Y - 7. Down mirrors this vertically.
        /// </summary>
        private void DrawArrowButton(System.Drawing.Graphics g, Rectangle rect, ArrowDirection direction, bool pressed)
        {
            Color fillColor = pressed ? Color.Orange : Color.Gainsboro;

            // Each brush and pen is created and disposed within this call, so nothing is held
            // between paints.
            using (SolidBrush bg = new SolidBrush(fillColor))
                g.FillRectangle(bg, rect);

            using (Pen border = new Pen(Color.WhiteSmoke, 2))
                g.DrawRectangle(border, rect);

            Point center = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            int arrowSize = 7; // arrow height = 2*arrowSize

            Point[] triangle;
            if (direction == ArrowDirection.Up)
            {
                triangle = new Point[]
                {
                    new Point(center.X - arrowSize, center.Y + arrowSize/2),
                    new Point(center.X + arrowSize, center.Y + arrowSize/2),
                    new Point(center.X, center.Y - arrowSize)
                };
            }
            else
            {
                triangle = new Point[]
                {
                    new Point(center.X - arrowSize, center.Y - arrowSize/2),
                    new Point(center.X + arrowSize, center.Y - arrowSize/2),
                    new Point(center.X, center.Y + arrowSize)
                };
            }

            using (SolidBrush brush = new SolidBrush(Color.DimGray))
                g.FillPolygon(brush, triangle);
        }


        #endregion Button Drawing


        #region Button Events and arrows

        /// <summary>
        /// Only one button can be pressed at a time, but both flags are checked. Each flag that was
        /// set invalidates only its own rectangle, so just that button is repainted in its normal
        /// colour.
        /// </summary>
        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            if (!manual)
                return;
            else
            {
                // Only one button pressed at a time, so just reset both
                if (_upPressed == true)
                {
                    _upPressed = false;
                    Invalidate(_btnUp);
                }
                if (_downPressed == true)
                {
                    _downPressed = false;
                    Invalidate(_btnDown);
                }
            }
        }



        #region Events

        public event EventHandler ArrowUpClicked;
        public event EventHandler ArrowDownClicked;

        /// <summary>
        /// Copying the delegate to a local before the null test means a handler removed between the
        /// test and the call cannot cause a call through null.
        /// </summary>
        protected virtual void OnArrowUpClicked(EventArgs e)
        {
            var handler = ArrowUpClicked;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnArrowDownClicked(EventArgs e)
        {
            var handler = ArrowDownClicked;
            if (handler != null)
                handler(this, e);
        }

        #endregion Events

        #endregion



        #region Clock


        /// <summary>
        /// Connects the header clock: the new observer's ticks update strTimer and repaint. OnLogon
        /// and OnLogoff use the subject stored here, so this must run before either of them.
        /// </summary>
        public void OnReceiptsInitFinished(IClockSubject subject)
        {
            this.observer = new ClockObserver();
            this.subject = subject;
            observer.OnTick += new EventHandler<DisplayClockEventArgs>(observer_OnTick);
            this.subject.RegisterObserver(observer);
        }

        IClockObserver observer;
        IClockSubject subject;
        /// <summary>
        /// Starts as " - ", so the header's point.Replace(" - ", strTimer) leaves the text
        /// unchanged until the first tick arrives.
        /// </summary>
        String strTimer = " - ";

        /// <summary>
        /// Stores the tick text and repaints. Both paint methods substitute it into the header.
        /// </summary>
        internal void observer_OnTick(object sender, DisplayClockEventArgs e)
        {
            strTimer = e.DisplayData;
            
            Invalidate();
        }
        #endregion Clock

        /// <summary>
        /// Builds a new display manager from the loyalty validator, host and percent, and hands it
        /// the draft. Rows are recalculated only when the new manager asks for it through
        /// DoInvalidate, because rows and height depend on its RowIndex.
        /// </summary>
        public void SetDraft(Draft draft, ILoyaltyCardValidator loyaltyCardValidator, Albeno.Pos.Hosts.Host host, decimal percent)
        {
            displayManager = new ReceiptItemDisplayManagerFactory().Create(loyaltyCardValidator, host, percent);
            displayManager.InitializeDraft(draft);
            if (displayManager.DoInvalidate)
            {
                CalculateSize();
                Invalidate();
            }
        }

        /// <summary>
        /// The device checks run in order and a later match overrides an earlier one. Example: an
        /// FpFX1300mk with online fiscalization first sets 99 and then 500. No branch restores the
        /// defaults of 240 and 250, so a later call with another device keeps limits already set.
        /// </summary>
        public void SetMaxCountItems(IFiscal fiscal)
        {
            if (fiscal is FpFX1300mk)
            {
                maxCountItemsDefault250 = 99;
                maxAddsFreeDefault240 = 99;
            }

            if (fiscal.OnLineFiscalization)
            {
                maxCountItemsDefault250 = 500;
                maxAddsFreeDefault240 = 500;
            }

            //75084 - HubieFiscalize
            if (fiscal is TmSrb)
            {
                maxCountItemsDefault250 = 500;
                maxAddsFreeDefault240 = 500;
            }
        }

        #region WebService

        /// <summary>
        /// Write-only: maps each checker state to bar colours and a message from Strings.List and
        /// repaints. The two failure states share one look. A value that matches no case keeps the
        /// previous look but still repaints.
        /// </summary>
        public CheckServiceAccess.EventWebService eventCheckedWebService
        {
            set
            {
                switch (value)
                {
                    case CheckServiceAccess.EventWebService.STATUS_OK:
                        brushes = System.Drawing.Brushes.DarkSeaGreen;
                        pens = System.Drawing.Pens.OliveDrab;
                        brushesStatusWebServiceText = System.Drawing.Brushes.Green;
                        statusWebServiceMessage = Strings.List[637];
                        break;

                    case CheckServiceAccess.EventWebService.INSUFFICIENT_PRIVILEGES_OR_SERVER_NOT_ACCESSIBLE:
                        brushes = System.Drawing.Brushes.LightSalmon;
                        pens = System.Drawing.Pens.Red;
                        brushesStatusWebServiceText = System.Drawing.Brushes.Maroon;
                        statusWebServiceMessage = Strings.List[638];
                        break;
                    
                    case CheckServiceAccess.EventWebService.STATUS_NOT_OK:
                        brushes = System.Drawing.Brushes.LightSalmon;
                        pens = System.Drawing.Pens.Red;
                        brushesStatusWebServiceText = System.Drawing.Brushes.Maroon;
                        statusWebServiceMessage = Strings.List[638];
                        break;

                    case CheckServiceAccess.EventWebService.UNDEFINED:
                        brushes = System.Drawing.Brushes.Orange;
                        pens = System.Drawing.Pens.OrangeRed;
                        brushesStatusWebServiceText = System.Drawing.Brushes.Maroon;
                        statusWebServiceMessage = Strings.List[639];
                        break;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Adapter from the checker's event to the setter above; only the state is taken from the
        /// event arguments.
        /// </summary>
        private void checkServiceAccess_CheckWebService(object sender, CheckServiceAccess.EventCheckedWebService e)
        {
            eventCheckedWebService = e.ServiceState;
        }

        #endregion WebService


        /// <summary>
        /// Write-only. Hold calls Deactivate, RefreshGlobal and RefreshModifiers on the stored
        /// manager, so it must be set before Hold parks a receipt with coupons or restores a parked
        /// one.
        /// </summary>
        public ReceiptModifiersManager AcceptorsManager
        {
            set { this.modifiersManager = value; }
        }

        public string LoyaltyCustomerIdentifier
        {
            get { return loyaltyCustomerIdentifier; }
            set { loyaltyCustomerIdentifier = value; }
        }

        /// <summary>
        /// Appends one row for the item and merges its count into the shared record. Nothing
        /// happens while IS_Enabled is on or when either argument is null. Only a type mismatch
        /// (Errors 703) and a blocked gift-card item return an Errors value; every other outcome
        /// returns null, including rejections that are signalled by LimitCount or LimitTotal.
        /// </summary>
        public Errors Add(ReceiptRecord record, ReceiptItem receiptItem, int checkForDifferentItemTypes, IExceptionalItemsOnReceipt giftCardExceptionalItemsOnReceipt)
        {
            if (!IS_Enabled && record != null && receiptItem != null)
            {
                if (Adds)
                {
                    // The check uses the incoming record's amount for the new count, before the
                    // record is merged, so it runs even if the record is not on the receipt yet.
                    if (receipt.Total + record.GetAmountFromDiscount(receiptItem.Count) < totalBorder)
                    {
                        if (checkForDifferentItemTypes != 0 && receipt.IsDifferentItemType(record.Fk_St_22, checkForDifferentItemTypes))
                        {
                            return new Errors(703);
                        }

                        if (giftCardExceptionalItemsOnReceipt != null && 
                            (giftCardExceptionalItemsOnReceipt.Id == record.Ptr || receipt.ExceptionOnExceptionalItemsOnReceipt(giftCardExceptionalItemsOnReceipt, record.Ptr)))
                        {
                            return new Errors(giftCardExceptionalItemsOnReceipt.Message);
                        }

                        // A new record takes the receipt-wide user discount only when its
                        // DiscountBlockType is 0, so a percentage set earlier through Off(decimal)
                        // also applies to records added later.
                        if (!manager.HasRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price))
                        {
                            record.OffUser = record.DiscountBlockType == 0 ? receipt.OffUser : 0;
                            manager.Add(record);
                        }

                        // Always continue with the instance held by the manager. When the record
                        // already existed this is not the object passed in, and all updates below
                        // go to the shared one.
                        ReceiptRecord _record = manager.GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);

                        // Fills in a missing Ean from the incoming record without overwriting an
                        // Ean that is already stored.
                        if (_record.Ean == 0 && record.Ean != 0)
                        {
                            _record.Ean = record.Ean;
                        }

                        // The discount is looked up for the record's new combined count. Example:
                        // count 2 plus 1 gives 3. If Discounts.Off(3) is 10 and OffUser is 5, Off
                        // becomes 10 with OriginOff 2. With OffUser 15, Off becomes 15 with
                        // OriginOff 1. With both 0, Off and OriginOff are 0.
                        decimal discountCount = _record.Count + receiptItem.Count;
                        decimal discountCountOffCount;
                        decimal discountCountOff;
                        int discountCountOriginOff;
                        // When the receipt has Kpos2 data, the count table is skipped: the
                        // incoming record's OffKpos is used and the origin is 3 whenever it is
                        // non-zero.
                        if (receipt.Kpos2 == null)
                        {
                            discountCountOffCount = _record.DiscountBlockType == 0 ? _record.Discounts.Off(discountCount) : 0;
                            discountCountOff = discountCountOffCount > _record.OffUser ? discountCountOffCount : _record.OffUser;
                            discountCountOriginOff = discountCountOff == 0 ? 0 : discountCountOffCount > _record.OffUser ? 2 : 1;
                        }
                        else
                        {
                            discountCountOffCount = 0;
                            discountCountOff = record.OffKpos;
                            discountCountOriginOff = discountCountOff == 0 ? 0 : 3;
                        }

                        _record.Count = discountCount;
                        _record.OffCount = discountCountOffCount;
                        _record.Off = discountCountOff;
                        _record.Fiscal.DiscountPercent = discountCountOff;
                        _record.OriginOff = discountCountOriginOff;

                        // The row must point to the updated shared record before its discounted
                        // amount is computed from that record.
                        receiptItem.Record = _record;
                        decimal amountFromDiscount = receiptItem.GetAmountFromDiscount();

                        _record.Fiscal.Price = amountFromDiscount;
                        receipt.Items.Add(receiptItem);
                        // The total is rebuilt over all live rows rather than increased by the new
                        // amount, so it also picks up the new discount on earlier rows of the same
                        // record.
                        receipt.Total = this.Total();

                        // In manual mode the new last row is selected and scrolled into view. In
                        // default mode the selection is also stored on the receipt itself, so Hold
                        // can restore it after parking.
                        if (manual)
                        {
                            current = (this.receipt.Items.Count) - 1;
                            lastCurrent = current;
                            AdjustScrollToShowSelected();
                        }
                        else
                        {
                            this.receipt.LastSelect = select = false;
                            this.receipt.LastCurrent = current = (this.receipt.Items.Count) - 1;
                        }

                        Invalidate();

                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }                        

                        // The first text has fixed-width fields. Example: amount "12.50", total
                        // "37.50", count "3" and name N give "12.50" padded to 10, then "37.50"
                        // right-aligned in 10, then "x3" padded to 6, then " N". The other four
                        // strings repeat price, line total, count and name separately.
                        if (DisplayEvent != null)
                        {
                            DisplayEvent(this,
                                new DisplayEventArgs(
                                                string.Format("{0,-10}{1,10}x{2,-5} {3}",
                                                              receiptItem.GetAmountFromDiscount().ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                              receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                              receiptItem.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                              _record.Fiscal.NameItemScreenDisplay),
                                                receiptItem.Fiscal.Price.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                (receiptItem.Fiscal.Price * _record.Count).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                _record.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                _record.Fiscal.NameItemScreenDisplay));
                        }

                        // The first argument 0 and the numeric argument 12 are specific to this
                        // path; AddAccumulated passes 122, and voiding passes the row with 21 or
                        // 777.
                        if (this.allowReceiptRecoverLog)
                        {
                            Host.ReceiptRecover(0,
                                               string.Empty,
                                               string.Empty,
                                               _record.Barcode,
                                                                receiptItem.Count,
                                               12,
                                               connectionString,
                                                (short)receiptItem.Pair);
                        }
                    }
                    else if (LimitTotal != null)
                    {
                        LimitTotal(this, new EventArgs());
                    }
                }
                else if (LimitCount != null)
                {
                    LimitCount(this, new EventArgs());
                }
            }
            return null;
        }

        /// <summary>
        /// Like Add, but merges into an existing row with the same Ptr and fiscal price when
        /// BufferizePtr finds one. If the merged count produces a Fiscals.Count text longer than
        /// five characters, it hands the item to Add, which places it on a row of its own.
        /// </summary>
        public Errors AddAccumulated(ReceiptRecord record, ReceiptItem receiptItem, int checkForDifferentItemTypes, IExceptionalItemsOnReceipt giftCardExceptionalItemsOnReceipt)
        {
            if (!IS_Enabled && record != null && receiptItem != null)
            {
                if (Adds)
                {
                    if (receipt.Total + record.GetAmountFromDiscount(receiptItem.Count) < totalBorder)
                    {
                        if (checkForDifferentItemTypes != 0 && receipt.IsDifferentItemType(record.Fk_St_22, checkForDifferentItemTypes))
                        {
                            return new Errors(703);
                        }

                        if (giftCardExceptionalItemsOnReceipt != null &&
                            (giftCardExceptionalItemsOnReceipt.Id == record.Ptr || receipt.ExceptionOnExceptionalItemsOnReceipt(giftCardExceptionalItemsOnReceipt, record.Ptr)))
                        {
                            return new Errors(giftCardExceptionalItemsOnReceipt.Message);
                        }

                        if (!manager.HasRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price))
                        {
                            record.OffUser = record.DiscountBlockType == 0 ? receipt.OffUser : 0;
                            manager.Add(record);
                        }

                        ReceiptRecord _record = manager.GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);

                        if (_record.Ean == 0 && record.Ean != 0)
                        {
                            _record.Ean = record.Ean;
                        }

                        decimal count = _record.Count + receiptItem.Count;
                        int index = BufferizePtr(_record.Ptr, receiptItem.Fiscal.Price);
                        // The fallback runs after the record may already have been added to the
                        // manager; Add then finds it through HasRecord and does not add it twice.
                        if (index != -1 && Fiscals.Count(receipt.Items[index].Count + receiptItem.Count).Length > 5)
                        {
                            return Add(record, receiptItem, checkForDifferentItemTypes, giftCardExceptionalItemsOnReceipt);
                        }
                        // Unlike Add, there is no Kpos2 branch: the count table and OffUser always
                        // decide the discount here.
                        decimal off1 = _record.DiscountBlockType == 0 ? _record.Discounts.Off(count) : 0;
                        decimal offUser = off1 > _record.OffUser ? off1 : _record.OffUser;
                        int origin1 = offUser == 0 ? 0 : off1 > _record.OffUser ? 2 : 1;

                        _record.Count = count;
                        _record.OffCount = off1;
                        _record.Off = offUser;
                        _record.Fiscal.DiscountPercent = offUser;
                        _record.OriginOff = origin1;

                        // The record's fiscal price is set from the record's discounted unit
                        // price, which every merged row shares.
                        decimal priceFromDiscount = _record.GetPriceFromDiscount();
                        _record.Fiscal.Price = priceFromDiscount;

                        if (index == -1)
                        {
                            receiptItem.Record = _record;
                            // Rows priced as OnlinePrice are stored with Accumulate false, so
                            // BufferizePtr never merges later items into them.
                            receiptItem.Accumulate = receiptItem.AcModelOrigin != (int)FiscalRecordModifierType.OnlinePrice;
                            this.receipt.Items.Add(receiptItem);
                            if (manual)
                            {
                                current = (this.receipt.Items.Count) - 1;
                                lastCurrent = current;
                            }
                            else
                            {
                                this.receipt.LastSelect = select = false;
                                this.receipt.LastCurrent = current = (this.receipt.Items.Count) - 1;
                            }
                        }
                        else
                        {
                            // On a merge no new row is added: the existing row's count grows and
                            // that row is selected. In default mode select is set to true and
                            // leader moves to the page that contains it, so the merged row is
                            // shown in place rather than at the bottom.
                            this.receipt.Items[index].Count += receiptItem.Count;
                            if (manual)
                            {
                                current = index;
                                lastCurrent = current;
                            }
                            else
                            {
                                this.receipt.LastSelect = select = true;
                                this.leader = Leader(this.receipt.LastCurrent = current = index);
                            }
                        }

                        if (manual)
                            AdjustScrollToShowSelected();

                        // Recomputed after the row change, so both the new-row and the merge path
                        // report the same kind of total.
                        this.receipt.Total = this.Total();

                        Invalidate();

                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }

                        if (DisplayEvent != null)
                        {
                            DisplayEvent(this,
                                new DisplayEventArgs(
                                                string.Format(
                                                    "{0,-10}{1,10}x{2,-5} {3}",
                                                    _record.GetPriceFromDiscount().ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                    receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                    receiptItem.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                    _record.Fiscal.NameItemScreenDisplay),
                                                receiptItem.Fiscal.Price.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                (receiptItem.Fiscal.Price * _record.Count).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                _record.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                _record.Fiscal.NameItemScreenDisplay));
                        }

                        if (this.allowReceiptRecoverLog)
                        {
                            // The count logged here is the record's new total count, not the count
                            // just added as in Add.
                            Host.ReceiptRecover(0,
                                               string.Empty,
                                               string.Empty,
                                               _record.Barcode,
                                                                _record.Count,
                                               122,
                                               connectionString,
                                                (short)receiptItem.Pair);
                        }
                    }
                    else if (LimitTotal != null)
                    {
                        LimitTotal(this, new EventArgs());
                    }
                }
                else if (LimitCount != null)
                {
                    LimitCount(this, new EventArgs());
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search for the first row that can absorb more of the same item. The row must not
        /// be voided (User 0), must be marked Accumulate, must have no pair (Pair -1), and must
        /// have the same Ptr and fiscal price. Returns -1 when no row matches.
        /// </summary>
        private int BufferizePtr(int ptr, decimal price)
        {
            for (int i = 0; i < receipt.Items.Count; ++i)
            {
                ReceiptItem item = receipt.Items[i];
                if (item.User == 0 && item.Accumulate && item.Pair == -1 && item.Record.Ptr == ptr && item.Fiscal.Price == price)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Raises the record's CountKpos2 by the item count and, in default mode, selects and pages
        /// to the first row using that Ptr. The record must already be on the receipt, because
        /// GetRecord returns null otherwise. No row is added and the total is not changed.
        /// </summary>
        public void AddKpos2Locked(ReceiptRecord record, ReceiptItem receiptItem)
        {
            if (!IS_Enabled && record != null && receiptItem != null)
            {
                ReceiptRecord _record = GetRecord(record.Ptr, record.CanChangePrice, record.Fiscal.Price);
                _record.CountKpos2 += receiptItem.Count;
                for (int i = 0; i < receipt.Items.Count; ++i)
                {
                    ReceiptItem item = receipt.Items[i];
                    if (item.Record.Ptr == record.Ptr)
                    {
                        if (!manual)
                        {
                            select = true;
                            leader = Leader(current = i);
                        }
                        Invalidate();
                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses between the two stick import paths by Model2. Like Add, it does nothing while
        /// IS_Enabled is on or when the stick is null.
        /// </summary>
        public void AddKpos2Stick(Stick stick)
        {
            if (!IS_Enabled && stick != null)
            {
                if (stick.Model2)
                {
                    AddKpos2StickModel2(stick);
                }
                else
                {
                    AddKpos2StickBefore(stick);
                }
            }
        }

        /// <summary>
        /// If a matching non-item row of the same status was voided earlier by VoidNonItems (User
        /// 9999), it is revived by clearing User and DateUser instead of adding a duplicate.
        /// Otherwise the status factory builds a new row, and nothing is added when it returns
        /// null.
        /// </summary>
        public void AddNonItem(String buffer, ReceiptItemStatusType statusType, String info)
        {
            foreach (ReceiptItem m in this.Receipt.Items)
            {                
                if (m.ItemStatusType == statusType && !String.IsNullOrEmpty(m.Record.Barcode) && m.Record.Barcode == buffer && m.User == 9999)
                {
                    m.User = 0;
                    m.DateUser = DateTime.MinValue;
                    return;
                }
            }

            IReceiptItemStatus receiptItemStatus = new ReceiptItemStatusFactory().Create(statusType);
            ReceiptItem receiptItem = receiptItemStatus.AddNonItemCoupon(buffer, info);
            if (receiptItem != null)
            {
                this.Receipt.Items.Add(receiptItem);
                if (manual)
                {
                    current = (this.receipt.Items.Count) - 1;
                    lastCurrent = current;
                    AdjustScrollToShowSelected();
                    Invalidate();
                }
                else
                    this.receipt.LastCurrent = current = (this.receipt.Items.Count) - 1; 
            }
        }

        /// <summary>
        /// Imports every line of the stick as Kpos rows. Each import is checked against totalBorder
        /// using a running total. On the first import that would reach the border, DeleteKpos2
        /// removes every Kpos row, including those added earlier in this loop, and LimitTotal is
        /// raised, so a stick is imported either whole or not at all.
        /// </summary>
        private void AddKpos2StickBefore(Stick stick)
        {
            decimal total = receipt.Total;
            foreach (Import import in stick.Imports)
            {
                if (total + import.Record.GetAmountFromDiscount(import.Count) < totalBorder)
                {
                    ReceiptRecord recordK;
                    if (manager.HasRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price))
                    {
                        recordK = manager.GetRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price);
                        // An existing record takes the stick's discount and prices when they
                        // differ. OriginOff becomes 3 for any non-zero Off, the same origin value
                        // used for Kpos2 discounts in Add.
                        if (recordK.Off != import.Record.Off || recordK.Price != import.Record.Price)
                        {
                            recordK.Off = import.Record.Off;
                            recordK.OriginOff = recordK.Off == 0 ? 0 : 3;
                            recordK.OffKpos = import.Record.OffKpos;
                            recordK.Price = import.Record.Price;
                            recordK.Fiscal.Price = import.Record.Fiscal.Price;
                        }
                    }
                    else
                    {
                        manager.Add(import.Record);
                    }
                    // Fetched again so that recordK is the manager's instance in both branches,
                    // including right after manager.Add.
                    recordK = manager.GetRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price);
                    // The record count grows by import.Count, while the rows get Count1 and, when
                    // Count2 is positive, a second row with Count2.
                    recordK.Count += import.Count;
                    ReceiptItem itemK = ReceiptObjectsFactory.Instance.CreateItem();
                    itemK.Record = recordK;
                    itemK.Fiscal = itemK.Record.Fiscal.Copy();
                    itemK.Count = import.Count1;
                    itemK.Kpos = true;
                    receipt.Items.Add(itemK);
                    // For a partner stick of Model 1, the running total does not grow, so only
                    // non-partner lines count toward the border check in this loop.
                    if (stick.Model != 1 || !stick.Partner)
                    {
                        total += itemK.GetAmountFromDiscount();
                    }
                    if (import.Count2 > 0)
                    {
                        itemK = ReceiptObjectsFactory.Instance.CreateItem();
                        itemK.Record = recordK;
                        itemK.Fiscal = itemK.Record.Fiscal.Copy();
                        itemK.Count = import.Count2;
                        itemK.Kpos = true;
                        receipt.Items.Add(itemK);
                        if (stick.Model != 1 || !stick.Partner)
                        {
                            total += itemK.GetAmountFromDiscount();
                        }
                    }
                    if (manual)
                    {
                        current = (this.receipt.Items.Count) - 1;
                        lastCurrent = current;
                    }
                    else
                        this.receipt.LastCurrent = current = (this.receipt.Items.Count) - 1;
                }
                else
                {
                    DeleteKpos2();
                    if (LimitTotal != null)
                    {
                        LimitTotal(this, new EventArgs());
                    }
                    return;
                }
            }
            // Total(stick) uses CountKpos2 for partner Model 1 sticks instead of the row counts
            // used by the running check above.
            this.receipt.Total = this.Total(stick);
            if (!manual)
                this.receipt.LastSelect = select = false;
            // receipt.Kpos2 must already be set before a stick is imported; only its Stick is
            // assigned here.
            this.receipt.Kpos2.Stick = stick;
            Invalidate();
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
            if (DisplayEvent != null)
            {
                DisplayEvent(this, new DisplayEventArgs(string.Format("{0,-10}{1,10}x{2,-5} {3}", string.Empty, receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), string.Empty, string.Empty), string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Follows the same steps as AddKpos2StickBefore: border check per import, record update or
        /// add, one or two Kpos rows, a full rollback through DeleteKpos2 on overflow, and a final
        /// total from Total(stick).
        /// </summary>
        private void AddKpos2StickModel2(Stick stick)
        {
            decimal total = receipt.Total;
            foreach (Import import in stick.Imports)
            {
                if (total + import.Record.GetAmountFromDiscount(import.Count) < totalBorder)
                {
                    ReceiptRecord recordK;
                    if (manager.HasRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price))
                    {
                        recordK = manager.GetRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price);
                        if (recordK.Off != import.Record.Off || recordK.Price != import.Record.Price)
                        {
                            recordK.Off = import.Record.Off;
                            recordK.OriginOff = recordK.Off == 0 ? 0 : 3;
                            recordK.OffKpos = import.Record.OffKpos;
                            recordK.Price = import.Record.Price;
                            recordK.Fiscal.Price = import.Record.Fiscal.Price;
                        }
                    }
                    else
                    {
                        manager.Add(import.Record);
                    }
                    recordK = manager.GetRecord(import.Record.Ptr, import.Record.CanChangePrice, import.Record.Fiscal.Price);
                    recordK.Count += import.Count;
                    ReceiptItem itemK = ReceiptObjectsFactory.Instance.CreateItem();
                    itemK.Record = recordK;
                    itemK.Fiscal = itemK.Record.Fiscal.Copy();
                    itemK.Count = import.Count1;
                    itemK.Kpos = true;
                    receipt.Items.Add(itemK);
                    if (stick.Model != 1 || !stick.Partner)
                    {
                        total += itemK.GetAmountFromDiscount();
                    }
                    if (import.Count2 > 0)
                    {
                        itemK = ReceiptObjectsFactory.Instance.CreateItem();
                        itemK.Record = recordK;
                        itemK.Fiscal = itemK.Record.Fiscal.Copy();
                        itemK.Count = import.Count2;
                        itemK.Kpos = true;
                        receipt.Items.Add(itemK);
                        if (stick.Model != 1 || !stick.Partner)
                        {
                            total += itemK.GetAmountFromDiscount();
                        }
                    }
                    if (manual)
                    {
                        current = (this.receipt.Items.Count) - 1;
                        lastCurrent = current;
                    }
                    else
                        this.receipt.LastCurrent = current = (this.receipt.Items.Count) - 1;
                }
                else
                {
                    DeleteKpos2();
                    if (LimitTotal != null)
                    {
                        LimitTotal(this, new EventArgs());
                    }
                    return;
                }
            }
            this.receipt.Total = this.Total(stick);
            if (!manual)
                this.receipt.LastSelect = select = false;
            this.receipt.Kpos2.Stick = stick;
            Invalidate();
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
            if (DisplayEvent != null)
            {
                DisplayEvent(this, new DisplayEventArgs(string.Format(
                    "{0,-10}{1,10}x{2,-5} {3}",
                    string.Empty,
                    receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                    string.Empty,
                    string.Empty),
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty));
            }
        }

        /// <summary>
        /// Builds a Box from every row that ReceiptItemStatusManager does not skip. A voided row
        /// (User &gt; 0) is written twice: once as sold and once with a negated count and the
        /// voiding user, so the two cancel out. Items.Total sums only live rows, with each line
        /// rounded to two decimals.
        /// </summary>
        public Box Box()
        {
            Box box = new Box();
            if (receipt.Items.Count > 0)
            {
                decimal t = 0;
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(item))
                    {
                        int origin = 0;
                        ReceiptRecord record = item.Record;
                        // Each line is rounded on its own. Example: 3 × 1.333 = 3.999 becomes
                        // 4.00, and the sum of such rounded lines can differ from rounding the
                        // sum.
                        decimal amountFromDiscount = decimal.Round(record.Fiscal.Price * item.Count, 2);
                        if (item.User == 0)
                        {
                            if (record.Off > 0)
                            {
                                // The discount amount is the rounded list amount minus the rounded
                                // discounted amount. Example: price 10, count 3, fiscal price 9
                                // gives 30.00 - 27.00 = 3.00. origin is then taken from the
                                // running box.Off, so it is 3 once any earlier line has added a
                                // discount.
                                box.Off += decimal.Round(record.Price * item.Count, 2) - amountFromDiscount;
                                origin = box.Off == 0 ? 0 : 3;
                            }
                        }
                        Box.Item itemT = new Box.Item(record.Ptr, record.Fiscal, item.Count, record.Price, record.Off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser, origin);
                        box.Items.Add(itemT);
                        if (item.User > 0)
                        {
                            box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                        }
                        else
                        {
                            t += decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                        }
                    }
                }
                foreach (ReceiptRecord record in receipt.Records)
                {
                    box.Records.Add(record.Fiscal.Copy());
                }
                box.Items.Total = t;
                // receipt.Kpos2 is read here whenever the receipt has rows, so this path expects
                // it to be set.
                if (receipt.Kpos2.Stick != null)
                {
                    box.Target = receipt.Kpos2.Stick.Target;
                    if (receipt.Kpos2.Stick.Model2)
                    {
                        // Calls the private Box(Box) overload to fill Reflects; it needs
                        // Stick.Target to be set.
                        Box(box);
                        box.TargetMSDE = box.Target.Ptr;
                    }
                }
            }
            return box;
        }

        /// <summary>
        /// Builds a Box with an extra percentage off applied to rows whose record is neither
        /// blocked (-2) nor already discounted. Other rows keep their own discount. Off1 collects
        /// the new discount amounts and Off the existing ones. For a partner Model 1 stick, rows
        /// use the record's CountKpos2 and records without a CountKpos2 are left out.
        /// </summary>
        public Box Box1(decimal off)
        {
            Box box = new Box();
            if (receipt.Items.Count > 0)
            {
                decimal priceWithDiscount;
                decimal t = 0;
                box.Total = receipt.Total;
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(item))
                    {
                        int origin = 0;
                        ReceiptRecord record = item.Record;
                        if (this.Receipt.Kpos2.Stick != null && this.Receipt.Kpos2.Stick.Model == 1 && this.Receipt.Kpos2.Stick.Partner)
                        {
                            if (record.CountKpos2 > 0)
                            {
                                if (record.DiscountBlockType != -2 && record.Off == 0)
                                {
                                    // Example: price 10 with off 15 gives 10 × 0.85 = 8.50. For a
                                    // count of 2, the total grows by 17.00 and Off1 by 20.00 -
                                    // 17.00 = 3.00.
                                    priceWithDiscount = decimal.Round(record.Price * (1M - off / 100M), 2);
                                    if (off > 0)
                                    {
                                        origin = 3;
                                    }
                                    TradeItem discountedFiscal = item.Fiscal.Copy();
                                    discountedFiscal.Price = priceWithDiscount;
                                    Box.Item itemT = new Box.Item(record.Ptr, discountedFiscal, record.CountKpos2, record.Price, off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser, origin);
                                    box.Items.Add(itemT);
                                    if (item.User > 0)
                                    {
                                        box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                                    }
                                    else
                                    {
                                        decimal m;
                                        t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                        // Only live rows add to the totals; voided rows are
                                        // written twice with opposite counts and contribute
                                        // nothing.
                                        box.Off1 += decimal.Round(record.Price * itemT.Count, 2) - m;
                                    }
                                }
                                else
                                {
                                    if (record.Off > 0)
                                    {
                                        origin = 3;
                                    }
                                    Box.Item itemT = new Box.Item(record.Ptr, item.Fiscal, record.CountKpos2, record.Price, record.Off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser);
                                    box.Items.Add(itemT);
                                    if (item.User > 0)
                                    {
                                        box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                                    }
                                    else
                                    {
                                        decimal m;
                                        t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                        if (record.Off > 0)
                                        {
                                            box.Off += decimal.Round(record.Price * itemT.Count, 2) - m;
                                        }
                                    }
                                }
                            }
                        }
                        else if (record.DiscountBlockType != -2 && record.Off == 0)
                        {
                            priceWithDiscount = decimal.Round(record.Price * (1M - off / 100M), 2);
                            if (off > 0)
                            {
                                origin = 3;
                            }
                            TradeItem discountedFiscal = item.Fiscal.Copy();
                            discountedFiscal.Price = priceWithDiscount;
                            Box.Item itemT = new Box.Item(record.Ptr, discountedFiscal, item.Count, record.Price, off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser, origin);
                            box.Items.Add(itemT);
                            if (item.User > 0)
                            {
                                box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                            }
                            else
                            {
                                decimal m;
                                t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                box.Off1 += decimal.Round(record.Price * itemT.Count, 2) - m;
                            }
                        }
                        else
                        {
                            if (record.Off > 0)
                            {
                                origin = 3;
                            }
                            Box.Item itemT = new Box.Item(record.Ptr, item.Fiscal, item.Count, record.Price, record.Off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser);
                            box.Items.Add(itemT);
                            if (item.User > 0)
                            {
                                box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                            }
                            else
                            {
                                decimal m;
                                t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                if (record.Off > 0)
                                {
                                    box.Off += decimal.Round(record.Price * itemT.Count, 2) - m;
                                }
                            }
                        }
                    }
                }
                // The record list follows the same rule. Eligible records get a copy with the
                // reduced price; the others are added through their own Fiscal object.
                foreach (ReceiptRecord record in receipt.Records)
                {
                    if (record.DiscountBlockType != -2 && record.Off == 0)
                    {
                        priceWithDiscount = decimal.Round(record.Price * (1M - off / 100M), 2);
                        TradeItem discountedFiscal = record.Fiscal.Copy();
                        discountedFiscal.Price = priceWithDiscount;
                        box.Records.Add(discountedFiscal);
                    }
                    else
                    {
                        box.Records.Add(record.Fiscal);
                    }
                }
                box.Items.Total = t;
                if (receipt.Kpos2.Stick != null)
                {
                    box.Target = receipt.Kpos2.Stick.Target;
                    if (receipt.Kpos2.Stick.Model2)
                    {
                        Box(box);
                        box.TargetMSDE = box.Target.Ptr;
                    }
                }
            }
            return box;
        }

        /// <summary>
        /// Builds a Box where eligible rows get their existing discount plus off, capped at offmax.
        /// Example: record.Off 10, off 15 and offmax 20 give 25, capped to 20, so price 10 becomes
        /// 8.00. Off collects the existing discount amounts and Off2 the additional ones. Each
        /// row's Tag holds its Id and both amounts as fixed-width text.
        /// </summary>
        public Box Box2(decimal off, decimal offmax)
        {
            Box box = new Box();
            if (receipt.Items.Count > 0)
            {
                decimal t = 0, priceWithDiscount, itemOff;
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(item))
                    {
                        ReceiptRecord record = item.Record;
                        decimal off1 = 0;
                        int origin = 0;
                        if (record.DiscountBlockType != -2)
                        {
                            decimal m;
                            decimal price = decimal.Round(item.Fiscal.Price * item.Count, 2);
                            if (item.User == 0)
                            {
                                if (record.Off > 0)
                                {
                                    // The existing discount amount is computed only for live rows;
                                    // off1 stays 0 for voided rows and is shown as such in the
                                    // Tag.
                                    box.Off += off1 = decimal.Round(record.Price * item.Count, 2) - price;
                                }
                            }
                            itemOff = off + record.Off;
                            if (itemOff > offmax)
                            {
                                itemOff = offmax;
                            }
                            if (itemOff > 0)
                            {
                                origin = 3;
                            }
                            // With no discount at all, the list price is used without rounding.
                            priceWithDiscount = itemOff == 0 ? record.Price : decimal.Round(record.Price * (1M - itemOff / 100M), 2);
                            TradeItem discountedFiscal = item.Fiscal.Copy();
                            discountedFiscal.Price = priceWithDiscount;
                            Box.Item itemT = new Box.Item(record.Ptr, discountedFiscal, item.Count, record.Price, itemOff, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser, origin);
                            box.Items.Add(itemT);
                            if (item.User > 0)
                            {
                                box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                                itemT.Tag = string.Format("{0,-10}{1,10}{2,10}", record.Id, Strings.List[287], string.Empty);
                            }
                            else
                            {
                                t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                // itemOff is reused here for an amount rather than a percentage.
                                // Example: a fiscal price of 9 and count 2 give 18.00, the new
                                // price of 8.00 gives 16.00, so 2.00 is added to Off2.
                                itemOff = price - m;
                                box.Off2 += itemOff;
                                itemT.Tag = string.Format("{0,-10}{1,10}{2,10}", record.Id, off1.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), itemOff.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
                            }
                        }
                        else
                        {
                            if (record.Off > 0)
                            {
                                origin = 3;
                            }
                            Box.Item itemT = new Box.Item(record.Ptr, item.Fiscal, item.Count, record.Price, record.Off, item.Ean, record.Tariff, record.Flags, item.Date, 0, item.DateUser, origin);
                            box.Items.Add(itemT);
                            if (item.User > 0)
                            {
                                box.Items.Add(new Box.Item(itemT.Ptr, itemT.Fiscal, -itemT.Count, itemT.Price, itemT.Off, itemT.Ean, itemT.Tariff, itemT.Flags, itemT.Date, item.User, itemT.DateUser, origin));
                                // Voided rows get the fixed text from Strings.List[287] in place
                                // of the amounts.
                                itemT.Tag = string.Format("{0,-10}{1,10}{2,10}", record.Id, Strings.List[287], string.Empty);
                            }
                            else
                            {
                                decimal m;
                                priceWithDiscount = decimal.Round(record.Price * item.Count, 2);
                                t += m = decimal.Round(itemT.Fiscal.Price * itemT.Count, 2);
                                // Blocked live rows add to Off and get a Tag only when their
                                // fiscal amount is below the list amount; otherwise Tag is left
                                // unset.
                                if ((off1 = priceWithDiscount - m) > 0)
                                {
                                    box.Off += off1;
                                    itemT.Tag = string.Format("{0,-10}{1,10}{2,10}", record.Id, off1.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), 0M.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
                                }
                            }
                        }
                    }
                }
                foreach (ReceiptRecord record in receipt.Records)
                {
                    if (record.DiscountBlockType != -2)
                    {
                        // Records use the same capped sum as the rows, so the record list and row
                        // prices agree.
                        itemOff = off + record.Off;
                        if (itemOff > offmax)
                        {
                            itemOff = offmax;
                        }
                        priceWithDiscount = decimal.Round(record.Price * (1M - itemOff / 100M), 2);
                        TradeItem discountedFiscal = record.Fiscal.Copy();
                        discountedFiscal.Price = priceWithDiscount;
                        box.Records.Add(discountedFiscal);
                    }
                    else
                    {
                        box.Records.Add(record.Fiscal);
                    }
                }
                box.Items.Total = t;
                if (receipt.Kpos2.Stick != null)
                {
                    box.Target = receipt.Kpos2.Stick.Target;
                    if (receipt.Kpos2.Stick.Model2)
                    {
                        Box(box);
                        box.TargetMSDE = box.Target.Ptr;
                    }
                }
            }
            return box;
        }

        /// <summary>
        /// Fills Reflects for a Model2 stick. Each record with a positive count adds one Reflect.
        /// Ptr1 and Ptr2 are only ever set to 0 here, never back, so one record that sets either
        /// condition zeroes it for the whole box.
        /// </summary>
        private void Box(Box box)
        {
            box.Reflects.Target = receipt.Kpos2.Stick.Target.Ptr;
            foreach (ReceiptRecord record in receipt.Records)
            {
                if (record.Count > 0)
                {
                    if (record.CountKpos2Locked)
                    {
                        // For a locked record, Ptr1 is cleared when the counts differ and Ptr2
                        // when any CountKpos2 exists. Example: Count 3 and CountKpos2 3 leave Ptr1
                        // and clear Ptr2.
                        if (record.Count != record.CountKpos2)
                        {
                            box.Reflects.Ptr1 = 0;
                        }
                        if (record.CountKpos2 > 0)
                        {
                            box.Reflects.Ptr2 = 0;
                        }
                        box.Reflects.Add(new Reflect(record.Ptr, record.Ean, record.Count, record.CountKpos2));
                    }
                    else
                    {
                        // An unlocked record clears both and reports its whole count in the second
                        // position with 0 in the first.
                        box.Reflects.Ptr1 = box.Reflects.Ptr2 = 0;
                        box.Reflects.Add(new Reflect(record.Ptr, record.Ean, 0, record.Count));
                    }
                }
            }
        }

        /// <summary>
        /// Empties the active receipt in place: the same Receipt object is kept and the manager is
        /// cleared rather than rebuilt. Parked receipts are not touched. The repaint requested by
        /// Invalidate runs after this method returns, so it already sees current set to -1.
        /// </summary>
        public void Clear()
        {
            if (!manual)
                this.select = false;
            receipt.Deleted = 0;
            receipt.OffUser = 0.00M;
            manager.Clear();
            displayManager.DraftItemsClear();
            receipt.Items.Clear();
            receipt.BarcodeCoupons.Clear();
            receipt.ExternalLoyaltyIdentifier = null;
            receipt.Total = 0.00M;
            receipt.Kpos2 = null;
            this.Context.ResetSources();
            this.loyaltyCustomerIdentifier = null;
            Invalidate();
            current = -1;
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Voids the selected row and, when it has a valid Pair index, that row too. The customer
        /// display shows Strings.List[120] once every row is voided (Items.Count equals Deleted)
        /// and Strings.List[119] with the new total otherwise. The action log entry is written even
        /// when the row could not be voided.
        /// </summary>
        public void Delete(int user, ILogOnPos logOnPos)
        {
            if (current != -1)
            {
                ReceiptItem item = this.Receipt.Items[current];
                if (Delete(user, item, current))
                {
                    // The pair index is checked against the list bounds before use; the pair is
                    // voided with the selected row's index as its log row.
                    if (item.Pair > -1 && item.Pair < this.Receipt.Items.Count)
                    {
                        ReceiptItem pairItem = this.Receipt.Items[item.Pair];
                        Delete(user, pairItem, current);
                    }
                    Invalidate();
                    if (CurrentChanged != null)
                    {
                        CurrentChanged(this, new EventArgs());
                    }
                    if (DisplayEvent != null)
                    {
                        if (receipt.Items.Count == receipt.Deleted)
                        {
                            DisplayEvent(this, new DisplayEventArgs(Strings.List[120],
                                        string.Empty,
                                        string.Empty,
                                        string.Empty,
                                        Strings.List[120]));
                        }
                        else
                        {
                            DisplayEvent(this,
                                         new DisplayEventArgs(
                                                    string.Format("{0,-10}{1,10}x{2,-5} {3}", 
                                                                  Strings.List[119],
                                                                  receipt.Total.ToString("N2", 
                                                                  Albeno.Pos.Formats.Digits.LocalFull),
                                                                  item.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                                  item.Fiscal.NameItemScreenDisplay), 
                                                    Strings.List[119],
                                                    Strings.List[119],
                                                    item.Record.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                    item.Fiscal.NameItemScreenDisplay));
                        }
                    }
                }
                logOnPos.ActionLog("[INFO] [BRISANJE] " + item.Fiscal.Name + " [x" + item.Count.ToString() + "]", 1002, ILogOnPosType.MLP_ITEM_VOID);
            }
        }

        /// <summary>
        /// Voids the given row rather than the selected one, but only while some row is selected.
        /// Any exception is turned into the return text "IFC_ERROR_OTHER"; an empty string means
        /// success or no change. Refresh paints at once, before the method returns.
        /// </summary>
        public string Delete(int user, ReceiptItem receiptItem, bool xok)
        {
            string message = string.Empty;
            try
            {
                if (current != -1)
                {
                    if (Delete(user, receiptItem, current))
                    {
                        if (receiptItem.Pair > -1 && receiptItem.Pair < this.Receipt.Items.Count)
                        {
                            ReceiptItem pairItem = this.Receipt.Items[receiptItem.Pair];
                            Delete(user, pairItem, current);
                        }
                        Invalidate();
                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }
                        
                        if (DisplayEvent != null)
                        {
                            if (receipt.Items.Count == receipt.Deleted)
                            {
                                DisplayEvent(this, new DisplayEventArgs(Strings.List[120],
                                            string.Empty,
                                            string.Empty,
                                            string.Empty,
                                            Strings.List[120]));
                            }
                            else
                            {
                                DisplayEvent(this,
                                             new DisplayEventArgs(
                                                        string.Format("{0,-10}{1,10}x{2,-5} {3}", Strings.List[119],
                                                                      receipt.Total.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull),
                                                                      receiptItem.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                                      receiptItem.Fiscal.NameItemScreenDisplay), Strings.List[119],
                                                                    Strings.List[119],
                                                                    receiptItem.Record.Count.ToString(Albeno.Pos.Formats.Digits.Local),
                                                                    receiptItem.Fiscal.NameItemScreenDisplay));
                                Refresh();
                            }
                        }                        
                    }
                }
            }
            catch
            {
                message = "IFC_ERROR_OTHER";
            }
            return message;
        }


        /// <summary>
        /// Soft delete: only a live row of item type is changed. The row stays in the list, marked
        /// with the user and the time, while its record count is reduced and receipt.Deleted rises.
        /// Example: record count 5 and row count 2 leave 3. Returns false for rows already voided
        /// and for non-items.
        /// </summary>
        private bool Delete(int user, ReceiptItem receiptItem, int currentRow)
        {
            if (receiptItem.User == 0 && ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptItem, ReceiptItemStatusType.Item))
            {
                ReceiptRecord record = receiptItem.Record;
                record.Count -= receiptItem.Count;
                if (this.allowReceiptRecoverLog)
                {
                    Host.ReceiptRecover(currentRow,
                                       string.Empty,
                                       string.Empty,
                                       record.Barcode,
                                                        receiptItem.Count,
                                       currentRow == -1 ? 21 : 777,
                                       connectionString,
                                       (short)receiptItem.Pair);
                }
                receipt.Deleted++;
                receiptItem.User = user;
                receiptItem.DateUser = DateTime.Now;
                // The total is recomputed without the voided row, because Total counts only rows
                // with User 0.
                receipt.Total = this.Total();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every Kpos row outright and subtracts its count from the record; receipt.Deleted
        /// is not changed. The loop runs backwards so that RemoveAt does not shift rows that have
        /// not been checked yet.
        /// </summary>
        private void DeleteKpos2()
        {
            int index = receipt.Items.Count;
            while (--index > -1)
            {
                ReceiptItem itemT = receipt.Items[index];
                if (itemT.Kpos)
                {
                    ReceiptRecord record = itemT.Record;
                    record.Count -= itemT.Count;
                    receipt.Items.RemoveAt(index);
                }
            }
            this.select = false;
            
            // Afterwards the selection goes to the last row, except in default mode with
            // IS_Enabled on, where it goes to the first row and its page. An empty list gives -1.
            if (manual)
            {
                current = this.receipt.Items.Count - 1;
                lastCurrent = current;
            }
            else
            {
                if (IS_Enabled)
                {
                    current = ((this.receipt.Items.Count) > 0) ? 0 : -1;
                    this.leader = (this.receipt.Items.Count == 0) ? -1 : Leader(current);
                }
                else
                    current = this.receipt.Items.Count - 1;

            }
            // receipt.Kpos2 must be set here. It is dropped entirely only when no rows remain.
            receipt.Kpos2.Stick = null;
            if (current == -1)
            {
                receipt.Kpos2 = null;
            }
            receipt.Total = this.Total();
            Invalidate();
            if (CurrentChanged != null)
            {
                CurrentChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Converts the receipt into a Draft: one entry per non-skipped row, plus a negated entry
        /// for each voided row, then one fiscal copy per row in Records. Deleted and the total are
        /// copied only when rows exist; ExternalLoyaltyIdentifier is copied in every case.
        /// </summary>
        public Draft Draft()
        {
            Logger.Log.Info("Converting Receipt to Draft.");
            Draft draft = new Draft();
            if (receipt.Items.Count > 0)
            {
                foreach (ReceiptItem receiptItem in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    {
                        int origin = 0;
                        ReceiptRecord record = receiptItem.Record;
                        // Origin priority: an AcModelOrigin above 0 other than 12, 26 or 36 is
                        // used first; otherwise a discounted record gives 3 with Kpos2 data or its
                        // OriginOff without; a positive DiscountOrigin then overrides both.
                        // Example: AcModelOrigin 12, Off 5, no Kpos2, OriginOff 1 and
                        // DiscountOrigin 0 give 1.
                        if (receiptItem.AcModelOrigin > 0 && receiptItem.AcModelOrigin != 12 && receiptItem.AcModelOrigin != 26 && receiptItem.AcModelOrigin != 36)
                        {
                            origin = receiptItem.AcModelOrigin;
                        }
                        else if (record.Off > 0)
                        {
                            if (receipt.Kpos2 != null)
                            {
                                origin = 3;
                            }
                            else
                            {
                                origin = record.OriginOff;
                            }
                        }
                        if (receiptItem.DiscountOrigin > 0)
                        {
                            origin = receiptItem.DiscountOrigin;
                        }
                        if (Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.DebugFormat("Crating new DraftItem {0} and adding it to Draft.", record.Ptr);
                        }
                        DraftItem itemD = new DraftItem(record.Ptr, receiptItem.Fiscal.Copy(), receiptItem.Count, receiptItem.IsCheckoutCount,
                            receiptItem.CountNotAccepted, receiptItem.Fiscal.Price, 
                            receiptItem.DiscountPercent, receiptItem.Ean, record.Tariff, record.Flags, receiptItem.Date, 0, receiptItem.DateUser, origin,
                            receiptItem.ForcedDiscountApplied ? 1 : record.DiscountBlockType, record.NoDiscountBaseFlag);
                        itemD.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                        if (receiptItem.User == 0)
                        {
                            // The discount is kept when the price differs from the original, or
                            // when the prices match but the row carries an AcModelOrigin.
                            itemD.PersistDiscount = (receiptItem.Fiscal.OriginalPrice != receiptItem.Fiscal.Price) ||
                                                    (receiptItem.Fiscal.OriginalPrice == receiptItem.Fiscal.Price && receiptItem.AcModelOrigin > 0);
                            itemD.DiscountId = record.DiscountId;
                            itemD.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                            itemD.DiscountPercent = record.DiscountPercent != 0 ? record.DiscountPercent : receiptItem.DiscountPercent;
                            if (record.AcModel == (int)FiscalRecordModifierType.OnlinePrice)
                            {
                                // For online prices the percentage is derived from the two prices.
                                // Example: original 20 and price 15 give 100 - 1500 / 20 = 25.
                                itemD.DiscountPercent = 100m - ((receiptItem.Fiscal.Price * 100m) / receiptItem.Fiscal.OriginalPrice);
                            }
                            // When the draft item's OriginOff is OnlinePrice, the discount is kept
                            // without a discount id and uses the row's own percentage.
                            if (itemD.OriginOff == (int)FiscalRecordModifierType.OnlinePrice)
                            {
                                itemD.PersistDiscount = true;
                                itemD.DiscountId = 0; 
                                itemD.DiscountPercent = receiptItem.DiscountPercent;
                            }
                        }
                      
                        if (Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.DebugFormat("Adding DraftItem {0} to Draft.", itemD);
                        }

                        itemD.ProtectedPrice = receiptItem.Record.ProtectedPrice;
                        itemD.ForcedDiscountApplied = receiptItem.ForcedDiscountApplied;
                        itemD.LoyaltyCardNumberDiscountApplied = receiptItem.LoyaltyCardNumberDiscountApplied;
                        itemD.ForcedReceiptParameters = receiptItem.ForcedReceiptParameters;
                        itemD.TaxPercentage = receiptItem.Record.TaxPercentage;
                        itemD.DraftItemFlags = new DraftItemFlagsFactory().Create(receiptItem.Record.IzuzetakProfitAppCashBack, receiptItem.Record.GrupePopustaProfitAppCashBack);
                        itemD.AdditionalDataOnReceiptItem = receiptItem.AdditionalDataOnReceiptItem;
                        itemD.BarcodeOriginal = receiptItem.BarcodeOriginal;
                        itemD.CenaPreTip4 = receiptItem.Record.CenaPreTip4;
                        itemD.ProcPopustaPreTip4 = receiptItem.Record.ProcPopustaPreTip4;
                        itemD.FkAkcijaModel11_PreTip4 = receiptItem.Record.FkAkcijaModel11_PreTip4;
                        itemD.GuidIdReference = receiptItem.GuidId;
                        itemD.FiscalPrinterRoundTotalOnPayment = receiptItem.FiscalPrinterRoundTotalOnPayment;

                        draft.Items.Add(itemD);
                        if (receiptItem.User > 0)
                        {
                            // The void entry follows its sold entry, with negated counts and the
                            // voiding user, so the two cancel in any sum over the draft.
                            DraftItem itemT = new DraftItem(record.Ptr, receiptItem.Fiscal.Copy(), -receiptItem.Count, receiptItem.IsCheckoutCount, -receiptItem.CountNotAccepted, receiptItem.Fiscal.Price, record.Off, receiptItem.Ean, record.Tariff, record.Flags, receiptItem.Date, receiptItem.User, receiptItem.DateUser, origin, record.DiscountBlockType, record.NoDiscountBaseFlag);
                            itemT.OriginalPrice = receiptItem.Fiscal.OriginalPrice;
                            if (Logger.Log.IsInfoEnabled)
                            {
                                Logger.Log.InfoFormat("Adding void DraftItem {0} to Draft.", itemT);
                            }
                            
                            //needed for stornoing preuzeto (lifecycle 5)
                            itemT.GuidIdReference = receiptItem.GuidId;

                            draft.Items.Add(itemT);
                        }
                        else if ((record.Flags & 1L) == 1L)
                        {
                            draft.Documents[0].Add(string.Format(Albeno.Pos.Formats.Digits.Local, "x{0,-5} {1}", receiptItem.Count.ToString(Albeno.Pos.Formats.Digits.Local), receiptItem.Fiscal.NameItemScreenDisplay));
                        }
                    }
                }
                // A second pass adds one fiscal copy per non-skipped row, so rows that share a
                // record each contribute their own copy.
                foreach (ReceiptItem receiptItem in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    {
                        if (Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.DebugFormat("Adding record {0} to Draft.", receiptItem.Fiscal);
                        }
                        draft.Records.Add(receiptItem.Fiscal.Copy());
                    }
                }
                draft.Deleted = receipt.Deleted;
                draft.Items.Total = receipt.Total;
            }
            draft.ExternalLoyaltyIdentifier = receipt.ExternalLoyaltyIdentifier;
            return draft;
        }

        /// <summary>
        /// Converts the receipt into a Basket of live rows with a positive count. When the receipt
        /// is empty or its total is not above zero, an empty basket is returned with no total set.
        /// </summary>
        public Basket Basket()
        {
            Logger.Log.Info("Converting Receipt to Basket.");
            Basket basket = new Basket();
            if (receipt.Items.Count > 0 && receipt.Total > 0)
            {
                foreach (ReceiptItem receiptItem in receipt.Items)
                {
                    if (!ReceiptItemStatusManager.SkipReceiptItem(receiptItem))
                    {
                        if (receiptItem.Count > 0 && receiptItem.User == 0)
                        {
                            ReceiptRecord record = receiptItem.Record;
                            if (Logger.Log.IsDebugEnabled)
                            {
                                Logger.Log.DebugFormat("Adding record {0} to the basket.", record.Ptr);
                            }
                            IBasketItemDiscountLog basketItemDiscountLog = new BasketItemDiscountLogReceiptItem(receiptItem);
                            basket.Items.Add(
                                new Basket.Item(
                                    record.Ptr, 
                                    receiptItem.Count, 
                                    record.Price, 
                                    record.Off, 
                                    receiptItem.Fiscal.Price, 
                                    record.Tariff, 
                                    receiptItem.Ean), 
                                    basketItemDiscountLog);
                        }
                        else if (Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.DebugFormat("Record has not been added, row.Count = {0}, row.User = {1}.", receiptItem.Count, receiptItem.User);
                        }
                    }
                }
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("Seeting basket total {0}.", receipt.Total);
                }
                basket.Total = receipt.Total;
            }
            return basket;
        }

        /// <summary>
        /// Builds a Basket from a draft, skipping entries whose DateUser year is above 2000. Draft
        /// gives the sold entry and the void entry of a voided row the same DateUser, so both are
        /// left out; live rows carry DateTime.MinValue (year 1) and are kept. List price comes from
        /// OriginalPrice and the paid price from Fiscal.Price.
        /// </summary>
        public Basket Draft2Basket(Draft draft)
        {
            Basket basket = new Basket();
            foreach (DraftItem item in draft.Items)
            {
                if (item.DateUser.Year > 2000)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Item has not been added Draft2Item(), Name = {0}, Count = {1}, Price = {2}, User = {3}.", item.Fiscal.Name, item.Count, item.Fiscal.Price, item.User);
                    }
                }
                else
                {
                    IBasketItemDiscountLog basketItemDiscountLog = new BasketItemDiscountLogDraftItem(item);
                    if (item.ForcedDiscountApplied)
                    {
                        //if forced price is used, we want cost to appear as original price in basketitem------
                        basket.Items.Add(new Basket.Item(item.Ptr, item.Count, item.Fiscal.OriginalPrice, item.Off, item.Fiscal.Price, item.Tariff, item.Ean), basketItemDiscountLog);
                    }
                    else
                    {
                        basket.Items.Add(new Basket.Item(item.Ptr, item.Count, item.Fiscal.OriginalPrice, item.Off, item.Fiscal.Price, item.Tariff, item.Ean), basketItemDiscountLog);
                    }
                }
            }
            // The basket total is taken from the draft as it is, not summed from the entries kept
            // above.
            basket.Total = draft.Items.Total;
            return basket;
        }

        /// <summary>
        /// Parks or restores, depending on whether the active receipt has rows. A receipt with rows
        /// is parked if fewer than holdsMaxCount are parked; otherwise nothing happens. An empty
        /// receipt brings back the oldest parked one. With nothing to park or restore the call has
        /// no effect.
        /// </summary>
        public void Hold(int _holdsMaxCount)
        {
            if (_holdsMaxCount > 0)
            {
                holdsMaxCount = _holdsMaxCount;
            }

            if (receipt.Items.Count > 0)
            {
                if (holds.Count < holdsMaxCount)
                {
                    // Both prompts come before any change, so cancelling either one leaves the
                    // receipt, its coupons and the loyalty identifier untouched.
                    if (receipt.BarcodeCoupons.Count > 0)
                    {
                        if (!Permit.Show(this, Strings.List[444], Strings.List[445]))
                        {
                            return;
                        }
                    }
                    if (LoyaltyCustomerIdentifier != null)
                    {
                        if (!Permit.Show(this, Strings.List[446], Strings.List[445]))
                        {
                            return;
                        }
                    }
                    // Coupons are deactivated and their rows voided before parking, so a parked
                    // receipt carries no active coupons.
                    foreach (string barcode in receipt.BarcodeCoupons)
                    {
                        modifiersManager.Deactivate(barcode);
                    }
                    receipt.BarcodeCoupons.Clear();
                    VoidNonItems(String.Empty, ReceiptItemStatusType.Coupon);
                    LoyaltyCustomerIdentifier = null;
                    // The receipt is parked as is, and a fresh receipt with its own manager
                    // replaces it.
                    holds.Add(receipt);
                    receipt = new Albeno.Pos.Receipt();
                    manager = new ReceiptManager(receipt);
                    current = -1;
                    if (manual)
                    {
                        lastCurrent = current;
                        AdjustScrollToShowSelected();
                    }
                    Invalidate();
                    if (CurrentChanged != null)
                    {
                        CurrentChanged(this, new EventArgs());
                    }
                }
            }
            else if (holds.Count > 0)
            {
                // Modifiers are refreshed while the empty receipt is still active, then the parked
                // receipt is swapped in with a new manager built on it.
                modifiersManager.RefreshGlobal(this, new DiscountForcedConfigurationCollection());
                modifiersManager.RefreshModifiers(this);
                receipt = holds[0];
                manager = new ReceiptManager(receipt);
                holds.RemoveAt(0);

                if (manual)
                {
                    current = (this.receipt.Items.Count) - 1;
                    lastCurrent = current;
                    AdjustScrollToShowSelected();
                }
                else
                {
                    this.current = this.receipt.LastCurrent;
                    // Assignment inside the condition: select takes the receipt's saved
                    // LastSelect, and the page is recomputed only when it is true.
                    if (this.select = this.receipt.LastSelect)
                    {
                        this.leader = Leader(this.current);
                    }
                }
                
                Invalidate();
                if (CurrentChanged != null)
                {
                    CurrentChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Sums the discounted amounts of records that are neither blocked (-2) nor already
        /// discounted, using each record's total count. Returns 0 for a receipt without records.
        /// </summary>
        public decimal KposV1()
        {
            decimal total = 0;
            if (receipt.Records.Count > 0)
            {
                foreach (ReceiptRecord record in receipt.Records)
                {
                    if (record.DiscountBlockType != -2 && record.Off == 0)
                    {
                        total += record.GetAmountFromDiscount(record.Count);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Sums the rounded list amounts (price × count) of every record not blocked with -2,
        /// whether or not it is discounted.
        /// </summary>
        public decimal KposVOff()
        {
            decimal total = 0;
            if (receipt.Records.Count > 0)
            {
                foreach (ReceiptRecord record in receipt.Records)
                {
                    if (record.DiscountBlockType != -2)
                    {
                        total += decimal.Round(record.Price * record.Count, 2);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Rounds an index down to the start of its page. Example: rows 5 and current 12 give 12 -
        /// 2 = 10. C# remainder keeps the dividend's sign, so current -1 gives -1 - (-1) = 0. rows
        /// must not be 0, or the remainder throws.
        /// </summary>
        private int Leader(int current)
        {
            return current - current % rows;
        }

        /// <summary>
        /// With IS_Enabled on, the percentage goes to the selected row only, and only if that row
        /// is an item, not forced, not OnlinePrice and of block type 0. With it off, the percentage
        /// becomes the receipt-wide OffUser and goes to every such row. ApplyDiscount always
        /// returns true, so the result tells whether any eligible row was found.
        /// </summary>
        public bool Off(decimal off)
        {
            bool apply = false;
            if (IS_Enabled)
            {
                if (current != -1 && ReceiptItemStatusManager.CheckReceiptItemStatusType(receipt.Items[current], ReceiptItemStatusType.Item) && !receipt.Items[current].ForcedDiscountApplied && receipt.Items[current].AcModelOrigin != (int)FiscalRecordModifierType.OnlinePrice 
                    && receipt.Items[current].Record.DiscountBlockType == 0)
                {
                    apply = ApplyDiscount(off, receipt.Items[current]);
                    
                    if (apply)
                    {
                        Invalidate();
                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }
                    }
                }
            }
            else
            {
                receipt.OffUser = off;
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (ReceiptItemStatusManager.CheckReceiptItemStatusType(item, ReceiptItemStatusType.Item) && !item.ForcedDiscountApplied && item.AcModelOrigin != (int)FiscalRecordModifierType.OnlinePrice && item.Record.DiscountBlockType == 0 && ApplyDiscount(off, item))
                    {
                        apply = true;
                    }
                }
                // With no selection the list is repainted and CurrentChanged raised even when no
                // row was eligible.
                if (current == -1 || apply)
                {
                    Invalidate();
                    if (CurrentChanged != null)
                    {
                        CurrentChanged(this, new EventArgs());
                    }
                }
            }
            return apply;
        }

        /// <summary>
        /// Sets the user percentage on the row's record, which may be shared, so the record's
        /// OffUser and Off change for all rows on it. The percentage, origin and fiscal price are
        /// updated on this row only. Example: OffCount 10 and OffUser 5 give 10 with origin 2.
        /// </summary>
        private bool ApplyDiscount(decimal discountPercent, ReceiptItem item)
        {
            item.Record.OffUser = discountPercent;
            item.Record.Off = item.Record.OffCount > item.Record.OffUser ? item.Record.OffCount : item.Record.OffUser;
            item.DiscountPercent = item.Record.OffCount > item.Record.OffUser ? item.Record.OffCount : item.Record.OffUser;
            item.Fiscal.DiscountPercent = item.Record.OffCount > item.Record.OffUser ? item.Record.OffCount : item.Record.OffUser;
            item.DiscountOrigin = item.DiscountPercent == 0 ? 0 : item.Record.OffCount > item.Record.OffUser ? 2 : 1;
            item.Fiscal.Price = item.GetPriceFromDiscount();
            // A price of 0 is replaced by 0.01 with UsePriceAlways set, as the comment below
            // states.
            if (item.Fiscal.Price == 0)
            {
                //if price is 0 also usePriceAlways should be true to make sure 0 is send to fiscal if this item is also checkout count
                item.Fiscal.UsePriceAlways = true;
                item.Fiscal.Price = 0.01M;
            }
            receipt.Total = this.Total();
            return true;
        }

        /// <summary>
        /// Record-level variant of ApplyDiscount: it does nothing and returns false when the
        /// percentage is unchanged. Otherwise it recomputes Off, the fiscal percentage, OriginOff
        /// and the price on the record, with the same 0.01 floor.
        /// </summary>
        private bool Off(decimal off, ReceiptRecord record)
        {
            if (record.OffUser != off)
            {
                record.OffUser = off;
                record.Off = record.OffCount > record.OffUser ? record.OffCount : record.OffUser;
                record.Fiscal.DiscountPercent = record.OffCount > record.OffUser ? record.OffCount : record.OffUser;
                record.OriginOff = record.Off == 0 ? 0 : record.OffCount > record.OffUser ? 2 : 1;
                record.Fiscal.Price = record.GetPriceFromDiscount();
                if (record.Fiscal.Price == 0)
                {
                    //if price is 0 also usePriceAlways should be true to make sure 0 is send to fiscal if this item is also checkout count
                    record.Fiscal.UsePriceAlways = true;
                    record.Fiscal.Price = 0.01M;
                }
                receipt.Total = this.Total();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Manual-mode keyboard movement, active only while IS_Enabled is on. Down stops at the
        /// last row and Up at row 0. Returns true only when the selection moved.
        /// </summary>
        private bool OnArrowManual(Keys keys)
        {
            if (IS_Enabled)
            {
                switch (keys)
                {
                    case Keys.Down:
                        // The movement stops at the last line.
                        if (current + 1 < this.receipt.Items.Count)
                        {
                            current++;
                            
                            Invalidate();

                            if (CurrentChanged != null)
                            {
                                CurrentChanged(this, new EventArgs());
                            }
                            return true;
                        }
                        break;
                    case Keys.Up:
                        if (current > 0)
                        {
                            current--;

                            Invalidate();

                            if (CurrentChanged != null)
                            {
                                CurrentChanged(this, new EventArgs());
                            }
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Default-mode keyboard handling, active only while IS_Enabled is on and a page exists.
        /// Down and Up move the selection and its page. Next and Prior move the page by rows
        /// without changing the selection. Right moves the selection to the page's first row.
        /// Returns true when something changed.
        /// </summary>
        private bool OnArrowDefault(Keys keys)
        {
            if (IS_Enabled && leader != -1)
            {
                switch (keys)
                {
                    case Keys.Down:
                        if (current + 1 < this.receipt.Items.Count)
                        {
                            leader = Leader(current = current + 1);

                            Invalidate();

                            if (CurrentChanged != null)
                            {
                                CurrentChanged(this, new EventArgs());
                            }

                            return true;
                        }
                        break;
                    case Keys.Next:
                        // Checks whether rows remain after the page. Example: 12 rows, rows 5,
                        // leader 5 gives 12 - 5 - min(5, 7) = 2 > 0, so leader becomes 10; at
                        // leader 10 it gives 12 - 10 - 2 = 0 and stops.
                        if (this.receipt.Items.Count - leader - Math.Min(rows, this.receipt.Items.Count - leader) > 0)
                        {
                            leader = leader + rows;
                            Invalidate();
                            return true;
                        }
                        break;
                    case Keys.Prior:
                        if (leader > 0)
                        {
                            leader = leader - rows;
                            Invalidate();
                            return true;
                        }
                        break;
                    case Keys.Right:
                        if (current != leader)
                        {
                            current = leader;
                            Invalidate();
                            return true;
                        }
                        break;
                    case Keys.Up:
                        if (current > 0)
                        {
                            leader = Leader(current = current - 1);

                            Invalidate();

                            if (CurrentChanged != null)
                            {
                                CurrentChanged(this, new EventArgs());
                            }

                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Keyboard entry point that hands the key to the handler for the current mode and returns
        /// whether it was used.
        /// </summary>
        public bool OnArrow(Keys keys)
        {
            if (!manual)
                return OnArrowDefault(keys);
            else
                return OnArrowManual(keys);
        }

        /// <summary>
        /// Voids every eligible row with the given user, while a row is selected and IS_Enabled is
        /// off. Passing row -1 to Delete selects the 21 log argument. Paired rows need no separate
        /// step because every row is visited. The display shows Strings.List[120] when at least one
        /// row was voided.
        /// </summary>
        public void Reset(int user)
        {
            if (current != -1 && !IS_Enabled)
            {
                bool apply = false;
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (Delete(user,item, -1))
                    {
                        apply = true;
                    }
                }
                if (apply)
                {
                    Invalidate();
                    if (CurrentChanged != null)
                    {
                        CurrentChanged(this, new EventArgs());
                    }
                    if (DisplayEvent != null)
                    {
                        DisplayEvent(this, new DisplayEventArgs(Strings.List[120], 
                                string.Empty,
                                string.Empty,
                                string.Empty,
                                Strings.List[120]));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the manager's shared record for the key, or null when the receipt has none.
        /// </summary>
        public ReceiptRecord GetRecord(int ptr, bool usePrice, decimal price)
        {
            if (receipt != null && manager.HasRecord(ptr, usePrice, price))
            {
                return manager.GetRecord(ptr, usePrice, price);
            }
            return null;
        }

        /// <summary>
        /// Takes 83 pixels for the header, footer and borders and fits whole rows into the rest,
        /// stretching the row height to fill it. Example: Height 300 and RowIndex 50 give (217) /
        /// 50 = 4 rows of 217 / 4 = 54.25 pixels. The manual view shows the same number of rows.
        /// </summary>
        private void CalculateSize()
        {
            rows = (this.Height - 83) / displayManager.RowIndex;
            height = rows == 0 ? 0 : (this.Height - 83f) / rows;
            visibleCount = rows;
        }

        /// <summary>
        /// Sums the discounted amounts of live item rows only; voided rows and non-items such as
        /// coupons add nothing.
        /// </summary>
        private decimal Total()
        {
            decimal total = 0;
            if (receipt.Items.Count > 0)
            {
                foreach (ReceiptItem receiptItem in receipt.Items)
                {
                    if (ReceiptItemStatusManager.CheckReceiptItemStatusType(receiptItem, ReceiptItemStatusType.Item) && receiptItem.User == 0)
                    {
                        total += receiptItem.GetAmountFromDiscount(receiptItem.Count);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Same sum, but for a partner Model 1 stick each row contributes its record's CountKpos2
        /// instead of its own count, so two rows on one record each add that record's CountKpos2.
        /// </summary>
        private decimal Total(Stick stick)
        {
            decimal total = 0;
            if (receipt.Items.Count > 0)
            {
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (ReceiptItemStatusManager.CheckReceiptItemStatusType(item, ReceiptItemStatusType.Item) && item.User == 0)
                    {
                        if (stick == null || stick.Model != 1 || !stick.Partner)
                        {
                            total += item.GetAmountFromDiscount(item.Count);
                        }
                        else
                        {
                            total += item.GetAmountFromDiscount(item.Record.CountKpos2);
                        }
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Restarts the clock subject registered by OnReceiptsInitFinished, which must have run
        /// first.
        /// </summary>
        internal void OnLogon()
        {
            subject.ReStarted();
        }

        internal void OnLogoff()
        {
            subject.Stopped();
        }

        #region Events

        /// <summary>
        /// Raised after the selection or contents change so that other controls can refresh from
        /// Current and Receipt.
        /// </summary>
        public event EventHandler CurrentChanged;

        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);

        /// <summary>
        /// Carries the text for the customer display after adds, voids and stick imports.
        /// </summary>
        public event DisplayEventHandler DisplayEvent;

        /// <summary>
        /// LimitCount is raised when an add finds no free add slots, LimitTotal when it would reach
        /// totalBorder.
        /// </summary>
        public event EventHandler LimitCount;

        public event EventHandler LimitTotal;

        #endregion

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The form's Enabled reaches here too (Mono's ShowDialog turns its owner off and on again): the list's
            // selection changes only when IS_Enabled does.
            if (manual || IS_Enabled == isEnabledSaved)
            {
                base.OnEnabledChanged(e);
            }
            else
            {
                isEnabledSaved = IS_Enabled;
                // Turning on saves the sale-mode selection and builds a page around it. Turning
                // off restores the saved selection, or -1 when the list is empty.
                if (IS_Enabled)
                {
                    this.current2 = this.current;
                    this.select2 = this.select;
                    this.leader = (this.receipt.Items.Count == 0) ? -1 : Leader(this.current);
                }
                else
                {
                    this.current = this.current2;
                    this.select = this.select2;
                    if (this.receipt.Items.Count == 0)
                    {
                        this.current = -1;
                    }
                }
                Invalidate();
                if (CurrentChanged != null)
                {
                    CurrentChanged(this, new EventArgs());
                }
                base.OnEnabledChanged(e);
            }
        }

        /// <summary>
        /// In manual mode a click first hits the arrow buttons and otherwise selects a row. In
        /// default mode the top 42 pixels page back, the bottom 42 page forward, and the band
        /// between selects a row on the current page. Default-mode clicks do nothing while leader
        /// is -1.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (manual)
            {
                if (_btnUp.Contains(e.Location))
                {
                    _upPressed = true;
                    Invalidate(_btnUp);
                    OnArrowUpClicked(EventArgs.Empty);
                }
                else if (_btnDown.Contains(e.Location))
                {
                    _downPressed = true;
                    Invalidate(_btnDown);
                    OnArrowDownClicked(EventArgs.Empty);
                }
                else
                {
                    // Example with RowIndex 50: a click at y 75 gives (75 + 20 - 50) / 50 = 0, the
                    // first visible row; at y 130 it gives 100 / 50 = 2. The row is then offset by
                    // scrollOffset.
                    int row = (e.Y + 20 - displayManager.RowIndex) / (displayManager.RowIndex);
                    int index = scrollOffset + row;
                    if (index >= 0 && index < receipt.Items.Count)
                    {
                        current = index;
                        Invalidate();
                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }
                    }
                }

                base.OnMouseDown(e);
                
                return;
            }
            if (leader != -1)
            {
                int numberRows = Math.Min(rows, receipt.Items.Count - leader);
                if (e.Y < 42)
                {
                    if (leader > 0)
                    {
                        leader = leader - rows;
                        Invalidate();
                    }
                }
                else if (e.Y > Height - 42)
                {
                    if (leader != -1 && receipt.Items.Count - leader - numberRows > 0)
                    {
                        leader = leader + rows;
                        Invalidate();
                    }
                }
                else
                {
                    // Example with height 50: a click at y 150 gives (150 - 42) / 50 = 2.16,
                    // truncated to 2, which selects leader + 2 if the page has that many rows and
                    // it is not already selected.
                    int row = (int)((e.Y - 42f) / height);
                    int index = row + leader;
                    if (current != index && row < numberRows)
                    {
                        current = index;
                        Invalidate();
                        if (CurrentChanged != null)
                        {
                            CurrentChanged(this, new EventArgs());
                        }
                    }
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Prefixes the display name with a diamond for records with flag bit 8, or with a flower
        /// mark for OnlinePrice rows. The second test runs later, so it wins when both apply. An
        /// exception while choosing the prefix leaves the name without one.
        /// </summary>
        internal string PrefixReceiptItemDisplay(ReceiptRecord record, ReceiptItem receiptItem)
        {
            string prefix = string.Empty;
            try
            {
                if((record.Flags & 8L) == 8L)
                {
                    prefix = "◊  ";
                }
                if (receiptItem.AcModelOrigin == (int)FiscalRecordModifierType.OnlinePrice)
                {
                    prefix = "✤  ";
                }
            }
            catch
            {
                prefix = string.Empty;
            }
            return prefix + receiptItem.Fiscal.NameItemScreenDisplay;
        }


        /// <summary>
        /// Voids non-item rows of the given status by marking them with user 9999 and the current
        /// time, the marker that AddNonItem later revives. An empty buffer voids every row of that
        /// status. A matching barcode voids the first match and stops. Deleted and the total are
        /// not changed.
        /// </summary>
        public void VoidNonItems(String buffer, ReceiptItemStatusType statusType)
        {
            foreach (ReceiptItem m in this.Receipt.Items)
            {
                if (m.ItemStatusType == statusType)
                {
                    if (String.IsNullOrEmpty(buffer) || buffer == m.Fiscal.BarKod)
                    {
                        m.User = 9999;
                        m.DateUser = DateTime.Now;
                        if (!String.IsNullOrEmpty(buffer) && buffer == m.Fiscal.BarKod)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manual-mode paint: a red header band, up to visibleCount rows from scrollOffset, a red
        /// footer with the total, the service indicator, the banner caption, a border and, when
        /// rows exist, the arrow buttons and a position counter. Later draws cover earlier ones, so
        /// the buttons and counter sit on top of the footer.
        /// </summary>
        private void OnPaintManual(PaintEventArgs e)
        {
            // align is one pixel less than the row pitch, leaving a thin gap between rows; width
            // leaves a one-pixel border on each side.
            float align = height - 1f, width = Width - 2f, translate = 0f;
            X = Width - 30;

            e.Graphics.Clear(Colors.Gray);
            e.Graphics.FillRectangle(Brushes.Red, 1f, 1f, width, 40f);

            if (point != null)
            {
                e.Graphics.DrawString(point.Replace(" - ", strTimer), Fonts.Bold8, Brushes.White, new RectangleF(10f, 4f, 210f, 32f), Formats.LeftEllipsisWrap);
            }

            if (holds.Count > 0)
            {
                // The hold icon is cut from a vertical strip of 32-pixel icons. Example: one
                // parked receipt uses y 0 and three use y 64.
                e.Graphics.DrawImage(Images.Icons, new Rectangle(isSCOflag.Length > 0 ? 314 : 224, 4, 32, 32), 0, (holds.Count - 1) * 32, 32, 32, GraphicsUnit.Pixel);
            }

            if (user != null)
            {
                // The user name is drawn further left when the service indicator is shown, so it
                // does not cover the bars.
                e.Graphics.DrawString(user, Fonts.Bold8, Brushes.White, new RectangleF(isWebServiceAccessIndicator ? 230f : 260f, 4f, 210f, 32f), Formats.Right);
            }

            if (receipt.Items.Count > 0)
            {
                // Example: scrollOffset 3, 8 rows and visibleCount 5 draw rows 3 to 7 at y 42, 42
                // + height, and so on.
                for (int i = 0; i < visibleCount; i++)
                {
                    int index = scrollOffset + i;                  //Start witch scroll offset. Show only visible rows
                    if (index >= receipt.Items.Count) break;       //Safety check
                    
                    ReceiptItem item = receipt.Items[index];       

                    ReceiptRecord receiptRecord = item.Record;
                    float align1 = 42f + height * i;
                    IReceiptItemDraftDisplay rowDisplay = new ReceiptItemDraftDisplayFactory().Create(item, displayManager, e.Graphics, align1, width, align);
                    rowDisplay.Manage();
                    ReceiptDraftHelper receiptItemDisplay = new ReceiptDraftHelper(rowDisplay);
                    if (item.ItemStatusType == ReceiptItemStatusType.Coupon)
                    {
                        e.Graphics.FillRectangle((index == current) ? Brushes.LightSkyGreen : Brushes.SkyBlue, 1f, align1, width, align);
                        translate = 250f;
                    }
                    else
                    {
                        // The selected row is orange, other rows sharing its record are light
                        // orange, and the rest are white.
                        e.Graphics.FillRectangle((index == current) ? Brushes.Orange : receiptRecord == receipt.Items[current].Record ? Brushes.OrangeLight : Brushes.White, 1f, align1, width, align);
                    }
                    if (item.User == 0)
                    {
                        if (item.ReceiptItemPackagingStatusType == ReceiptItemPackagingStatusType.None)
                        {
                            // Kpos rows use an underlined font; packaged rows get a square prefix
                            // in place of the usual prefix.
                            e.Graphics.DrawString(PrefixReceiptItemDisplay(receiptRecord, item), item.Kpos ? Fonts.Bold8Under : Fonts.Bold8, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth + translate, align - 10f), Formats.LeftEllipsisWrap);
                        }
                        else
                        {
                            e.Graphics.DrawString("◼  " + item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Under, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth, align - 10f), Formats.LeftEllipsisWrap);
                        }


                        if (item.ItemStatusType == ReceiptItemStatusType.Item)
                        {
                            if (!receiptRecord.CountKpos2Locked)
                            {
                                receiptItemDisplay.PrimaryCountTextNotKpos2Locked(false);
                                receiptItemDisplay.SecondaryCountTextNotKpos2Locked(false);
                            }
                            else
                            {
                                // R is the record's count not yet covered by CountKpos2. It is
                                // drawn red while non-zero and gray at zero. Example: Count 5 and
                                // CountKpos2 3 show R: 2.000.
                                decimal count = receiptRecord.Count - receiptRecord.CountKpos2;
                                receiptItemDisplay.PrimaryCountTextKpos2Locked(false);
                                receiptItemDisplay.SecondaryCountTextKpos2Locked(false);
                                e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                            }
                            // Only one discount mark is drawn per row, by priority: the forced
                            // percentage (blue), the user percentage with OriginOff 1, the row's
                            // own percentage, a star for AcModel 12, then a dot for other non-zero
                            // block types. Blocked records (-2) show their percentage in black.
                            if (item.ForcedDiscountApplied)
                            {
                                e.Graphics.DrawString(item.ForcedReceiptParameters.ProcenatForsiranogPopusta.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, receiptRecord.DiscountBlockType == -2 ? Brushes.Black : Brushes.Blue, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                            }
                            else if (receiptRecord.OriginOff == 1 && item.Fiscal.DiscountPercent != 0)
                            {
                                e.Graphics.DrawString(item.Fiscal.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, receiptRecord.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                            }
                            else if (item.DiscountPercent != 0)
                            {
                                e.Graphics.DrawString(item.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, receiptRecord.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                            }
                            else if (receiptRecord.AcModel == 12)
                            {
                                e.Graphics.DrawString("٭", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                            }
                            else if (receiptRecord.DiscountBlockType > 0 || receiptRecord.DiscountBlockType < -1)
                            {
                                e.Graphics.DrawString("•", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                            }

                            receiptItemDisplay.PrimaryPriceText(false);
                            receiptItemDisplay.PrimaryAmountText();
                            receiptItemDisplay.SecondaryPriceText(false);
                        }
                    }
                    else
                    {
                        // Voided rows are drawn struck through in gray with a fixed name width and
                        // counts and prices, but no discount mark or line amount.
                        e.Graphics.DrawString((receiptRecord.Flags & 8L) == 8L ? ("◊  " + item.Fiscal.NameItemScreenDisplay) : item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Striked, Brushes.GrayDark, new RectangleF(5f, align1 + 5f, width - 250f, align - 10f), Formats.LeftEllipsisWrap);
                        if (item.ItemStatusType == ReceiptItemStatusType.Item)
                        {
                            if (!receiptRecord.CountKpos2Locked)
                            {
                                receiptItemDisplay.PrimaryCountTextNotKpos2Locked(true);
                                receiptItemDisplay.SecondaryCountTextNotKpos2Locked(true);
                            }
                            else
                            {
                                decimal count = receiptRecord.Count - receiptRecord.CountKpos2;
                                receiptItemDisplay.PrimaryCountTextKpos2Locked(true);
                                receiptItemDisplay.SecondaryCountTextKpos2Locked(true);
                                e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                            }
                            receiptItemDisplay.PrimaryPriceText(true);
                            receiptItemDisplay.SecondaryPriceText(true);
                        }
                    }
                }
            }
            e.Graphics.FillRectangle(Brushes.Red, 1f, this.Height - 41f, width, 40f);
            if (receipt.Kpos2 != null)
            {
                // The Kpos2 icon is cut from the same strip: offset 96 without a card and 128 with
                // one.
                e.Graphics.DrawImage(Images.Icons, new Rectangle(8, this.Height - 37, 32, 32), 0, receipt.Kpos2.Card == null ? 96 : 128, 32, 32, GraphicsUnit.Pixel);
            }
            // The footer shows the display manager's version of the total, centred in a large
            // font, with any discount info and the receipt-wide percentage drawn over it.
            e.Graphics.DrawString(displayManager.TotalDraft(receipt.Total).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold18, Brushes.White, new RectangleF(10f, this.Height - 36f, width - 20f, 34f), Formats.Center);
            if (!String.IsNullOrEmpty(displayManager.TotalDiscountInfo))
            {
                e.Graphics.DrawString(displayManager.TotalDiscountInfo, Fonts.Bold8, Brushes.Yellow, new RectangleF(5f, this.Height - 41f, width - 20f, 34f), Formats.TopLeftEllipsisWrap);
            }
            if (receipt.OffUser > 0)
            {
                e.Graphics.DrawString(receipt.OffUser.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, Brushes.White, new RectangleF(width - 80f, this.Height - 36f, 70f, 32f), Formats.Right);
            }

            #region code for check web service

            // The three bars are drawn as a fill one pixel wider than the outline, in the colours
            // set by eventCheckedWebService.
            if (isWebServiceAccessIndicator)
            {
                e.Graphics.FillRectangle(brushes, X + (WIDTH - 10), Y, barWidth + 1, HEIGHT - 13);
                e.Graphics.DrawRectangle(pens, X + (WIDTH - 10), Y, barWidth, HEIGHT - 13);
                e.Graphics.FillRectangle(brushes, X + 4, Y + (HEIGHT - 12) * 2 / 3, barWidth + 1, (HEIGHT - 13) / 3);
                e.Graphics.DrawRectangle(pens, X + 4, Y + (HEIGHT - 12) * 2 / 3, barWidth, (HEIGHT - 13) / 3);
                e.Graphics.FillRectangle(brushes, X + (WIDTH / 2 - 3), Y + (HEIGHT - 11) / 3, barWidth + 1, (HEIGHT - 13) * 2 / 3);
                e.Graphics.DrawRectangle(pens, X + (WIDTH / 2 - 3), Y + (HEIGHT - 11) / 3, barWidth, (HEIGHT - 13) * 2 / 3);

                // The status strip starts at y 29, inside the header band, and carries the status
                // message at the right.
                e.Graphics.FillRectangle(Brushes.GrayLight, 0f, HEIGHT - 5, width, 11f);
                e.Graphics.DrawString(statusWebServiceMessage, Fonts.Regular7, brushesStatusWebServiceText, new RectangleF(258f, 18f, 220f, 32f), Formats.Right);
            }

            #endregion code for check web service

            #region code for showing SCO or Customer Info

            // The yellow box extends 8 pixels left of the caption, 9 above, and 16 pixels wider
            // and taller than the measured text.
            if (isSCOflag.Length > 0)
            {
                e.Graphics.FillRectangle(Brushes.Yellow, new RectangleF(
                    pointF.X - 8,
                    pointF.Y - 9,
                    sizef.Width + 16,
                    sizef.Height + 16));

                e.Graphics.DrawString(isSCOflag, Fonts.Bold8,
                    Brushes.Black,
                    new RectangleF(pointF, sizef),
                    Formats.Right);
            }

            #endregion code for showing SCO or Customer Info

            e.Graphics.DrawRectangle(Pens.GrayDark, 0f, 0f, width, this.Height - 1f);

            if (receipt.Items.Count > 0)
            {
                // Both buttons sit in the footer. Example: a client width of 500 puts Up at x 460
                // and Down at x 420, both at Height - 38.
                _btnUp = new Rectangle(ClientSize.Width - btnWidth - rightMargin, ClientSize.Height - 38, btnWidth, btnHeight);
                _btnDown = new Rectangle(ClientSize.Width - btnWidth - rightMargin - 40, ClientSize.Height - 38, btnWidth, btnHeight);

                DrawArrowButton(e.Graphics, _btnUp, ArrowDirection.Up, _upPressed);
                DrawArrowButton(e.Graphics, _btnDown, ArrowDirection.Down, _downPressed);

                // Example: current 2 with 12 rows shows "3/12"; with no selection it shows "0/12".
                e.Graphics.DrawString($"{current + 1}/{receipt.Items.Count}",
                    Fonts.Regular7,
                    Brushes.Khaki,
                    new RectangleF(2f, this.Height - 36f, 50f, 34f),
                    Formats.BottomLeftEllipsisWrap);
            }
        }

        /// <summary>
        /// Default-mode paint with two layouts. With IS_Enabled on, it shows the page from leader
        /// with green bands, where the darker green marks more rows above or below. With it off, it
        /// shows the red header and footer and either the page of current (select) or the last rows
        /// ending at current. The service indicator and banner caption are drawn in both.
        /// </summary>
        private void OnPaintDefault(PaintEventArgs e)
        {
            int index;
            ReceiptRecord record;
            ReceiptItem item;
            int upperBound;
            float align = height - 1, width = Width - 2, translate = 0;
            X = Width - 30;
            e.Graphics.Clear(Colors.Gray);
            if (IS_Enabled)
            {
                // The header is darker green when earlier pages exist (leader > 0).
                e.Graphics.FillRectangle(leader > 0 ? Brushes.Green : Brushes.GreenLight, 1f, 1f, width, 40f);
                if (receipt.Items.Count > 0)
                {
                    // Example: 12 rows, leader 10 and rows 5 give min(5, 2) = 2 rows on the last
                    // page.
                    upperBound = Math.Min(rows, this.receipt.Items.Count - leader);
                    for (int i = 0; i < upperBound; i++)
                    {
                        index = leader + i;
                        item = receipt.Items[index];
                        record = item.Record;
                        float align1 = 42f + height * i;
                        IReceiptItemDraftDisplay rowDisplay = new ReceiptItemDraftDisplayFactory().Create(item, displayManager, e.Graphics, align1, width, align);
                        rowDisplay.Manage();
                        ReceiptDraftHelper receiptItemDisplay = new ReceiptDraftHelper(rowDisplay);
                        if (item.ItemStatusType == ReceiptItemStatusType.Coupon)
                        {
                            e.Graphics.FillRectangle(
                                (index == current) ? Brushes.LightSkyGreen : Brushes.SkyBlue,
                                1f, 
                                align1, 
                                width, 
                                align);
                            translate = 250f;
                        }
                        else
                        {
                            e.Graphics.FillRectangle(
                                    (index == current) ? Brushes.Orange :
                                    record == receipt.Items[current].Record ? Brushes.OrangeLight : Brushes.White,
                                    1f,
                                    align1,
                                    width,
                                    align);
                        }
                        if (item.User == 0)
                        {
                            if (item.ReceiptItemPackagingStatusType == ReceiptItemPackagingStatusType.None)
                            {
                                e.Graphics.DrawString(PrefixReceiptItemDisplay(record, item), item.Kpos ? Fonts.Bold8Under : Fonts.Bold8, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth + translate, align - 10f), Formats.LeftEllipsisWrap);
                            }
                            else
                            {
                                e.Graphics.DrawString("◼  " + item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Under, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth, align - 10f), Formats.LeftEllipsisWrap);
                            }
                            if (item.ItemStatusType == ReceiptItemStatusType.Item)
                            {
                                if (!record.CountKpos2Locked)
                                {
                                    receiptItemDisplay.PrimaryCountTextNotKpos2Locked(false);
                                    receiptItemDisplay.SecondaryCountTextNotKpos2Locked(false);
                                }
                                else
                                {
                                    decimal count = record.Count - record.CountKpos2;
                                    receiptItemDisplay.PrimaryCountTextKpos2Locked(false);
                                    receiptItemDisplay.SecondaryCountTextKpos2Locked(false);
                                    e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                }
                                // The discount mark follows the same priority as in manual mode,
                                // with the OriginOff 1 percentage ahead of the row's own
                                // percentage.
                                if (item.ForcedDiscountApplied)
                                {
                                    e.Graphics.DrawString(item.ForcedReceiptParameters.ProcenatForsiranogPopusta.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Blue, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                }
                                else if (record.OriginOff == 1 && item.Fiscal.DiscountPercent != 0)
                                {
                                    e.Graphics.DrawString(item.Fiscal.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                }
                                else if (item.DiscountPercent != 0)
                                {
                                    e.Graphics.DrawString(item.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                }
                                else if (record.AcModel == 12)
                                {
                                    e.Graphics.DrawString("٭", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                else if (record.DiscountBlockType > 0 || record.DiscountBlockType < -1)
                                {
                                    e.Graphics.DrawString("•", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                receiptItemDisplay.PrimaryPriceText(false);
                                receiptItemDisplay.PrimaryAmountText();
                                receiptItemDisplay.SecondaryPriceText(false);
                            }
                        }
                        else
                        {
                            e.Graphics.DrawString((record.Flags & 8L) == 8L ? ("◊  " + item.Fiscal.NameItemScreenDisplay) : item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Striked, Brushes.GrayDark, new RectangleF(5f, align1 + 5f, width - 250f, align - 10f), Formats.LeftEllipsisWrap);
                            if (item.ItemStatusType == ReceiptItemStatusType.Item)
                            {
                                if (!record.CountKpos2Locked)
                                {
                                    receiptItemDisplay.PrimaryCountTextNotKpos2Locked(true);
                                    receiptItemDisplay.SecondaryCountTextNotKpos2Locked(true);
                                }
                                else
                                {
                                    decimal count = record.Count - record.CountKpos2;
                                    receiptItemDisplay.PrimaryCountTextKpos2Locked(true);
                                    receiptItemDisplay.SecondaryCountTextKpos2Locked(true);
                                    e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                }
                                receiptItemDisplay.PrimaryPriceText(true);
                                receiptItemDisplay.SecondaryPriceText(true);
                            }
                        }
                    }
                }
                // The footer is darker green while later pages exist beyond leader + rows.
                e.Graphics.FillRectangle(leader + rows < receipt.Items.Count ? Brushes.Green : Brushes.GreenLight, 1f, this.Height - 41f, width, 40f);
            }
            else
            {
                #region IS_Enabled is False

                e.Graphics.FillRectangle(Brushes.Red, 1f, 1f, width, 40f);
                if (point != null)
                {
                    e.Graphics.DrawString(point.Replace(" - ", strTimer), Fonts.Bold8, Brushes.White, new RectangleF(10f, 4f, 210f, 32f), Formats.LeftEllipsisWrap);
                }

                if (holds.Count > 0)
                {
                    e.Graphics.DrawImage(Images.Icons, new Rectangle(isSCOflag.Length > 0 ? 314 : 224, 4, 32, 32), 0, (holds.Count - 1) * 32, 32, 32, GraphicsUnit.Pixel);
                }

                if (user != null)
                {
                    e.Graphics.DrawString(user, Fonts.Bold8, Brushes.White, new RectangleF(isWebServiceAccessIndicator ? 230f : 260f, 4f, 210f, 32f), Formats.Right);
                }
                if (receipt.Items.Count > 0)
                {
                    if (select)
                    {
                        // In this layout the page is recomputed from current on each paint, so any
                        // leader set elsewhere is replaced here.
                        this.leader = Leader(current);
                        upperBound = Math.Min(rows, receipt.Items.Count - leader);
                        for (int i = 0; i < upperBound; i++)
                        {
                            index = leader + i;
                            item = receipt.Items[index];
                            record = item.Record;
                            float align1 = 42f + height * i;
                            IReceiptItemDraftDisplay rowDisplay = new ReceiptItemDraftDisplayFactory().Create(item, displayManager, e.Graphics, align1, width, align);
                            rowDisplay.Manage();
                            ReceiptDraftHelper receiptItemDisplay = new ReceiptDraftHelper(rowDisplay);
                            if (item.ItemStatusType == ReceiptItemStatusType.Coupon)
                            {
                                e.Graphics.FillRectangle((index == current) ? Brushes.LightSkyGreen : Brushes.SkyBlue, 1f, align1, width, align);
                                translate = 250f;
                            }
                            else
                            {
                                e.Graphics.FillRectangle((index == current) ? Brushes.Orange : record == receipt.Items[current].Record ? Brushes.OrangeLight : Brushes.White, 1f, align1, width, align);
                            }
                            if (item.User == 0)
                            {
                                if (item.ReceiptItemPackagingStatusType == ReceiptItemPackagingStatusType.None)
                                {
                                    e.Graphics.DrawString(PrefixReceiptItemDisplay(record, item), item.Kpos ? Fonts.Bold8Under : Fonts.Bold8, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth + translate, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                else
                                {
                                    e.Graphics.DrawString("◼  " + item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Under, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                if (item.ItemStatusType == ReceiptItemStatusType.Item)
                                {
                                    if (!record.CountKpos2Locked)
                                    {
                                        receiptItemDisplay.PrimaryCountTextNotKpos2Locked(false);
                                        receiptItemDisplay.SecondaryCountTextNotKpos2Locked(false);
                                    }
                                    else
                                    {
                                        decimal count = record.Count - record.CountKpos2;
                                        receiptItemDisplay.PrimaryCountTextKpos2Locked(false);
                                        receiptItemDisplay.SecondaryCountTextKpos2Locked(false);
                                        e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                    }
                                    // In this layout the row's own percentage is checked before
                                    // the OriginOff 1 percentage, the reverse of the enabled
                                    // layout.
                                    if (item.ForcedDiscountApplied)
                                    {
                                        e.Graphics.DrawString(item.ForcedReceiptParameters.ProcenatForsiranogPopusta.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Blue, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (item.DiscountPercent != 0)
                                    {
                                        e.Graphics.DrawString(item.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (record.OriginOff == 1 && item.Fiscal.DiscountPercent != 0)
                                    {
                                        e.Graphics.DrawString(item.Fiscal.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (record.AcModel == 12)
                                    {
                                        e.Graphics.DrawString("٭", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                    }
                                    else if (record.DiscountBlockType > 0 || record.DiscountBlockType < -1)
                                    {
                                        e.Graphics.DrawString("•", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                    }
                                    receiptItemDisplay.PrimaryPriceText(false);
                                    receiptItemDisplay.PrimaryAmountText();
                                    receiptItemDisplay.SecondaryPriceText(false);
                                }
                            }
                            else
                            {
                                e.Graphics.DrawString((record.Flags & 8L) == 8L ? ("◊  " + item.Fiscal.NameItemScreenDisplay) : item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Striked, Brushes.GrayDark, new RectangleF(5f, align1 + 5f, width - 250f, align - 10f), Formats.LeftEllipsisWrap);
                                if (item.ItemStatusType == ReceiptItemStatusType.Item)
                                {
                                    if (!record.CountKpos2Locked)
                                    {
                                        receiptItemDisplay.PrimaryCountTextNotKpos2Locked(true);
                                        receiptItemDisplay.SecondaryCountTextNotKpos2Locked(true);
                                    }
                                    else
                                    {
                                        decimal count = record.Count - record.CountKpos2;
                                        receiptItemDisplay.PrimaryCountTextKpos2Locked(true);
                                        receiptItemDisplay.SecondaryCountTextKpos2Locked(true);
                                        e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                    }
                                    receiptItemDisplay.PrimaryPriceText(true);
                                    receiptItemDisplay.SecondaryPriceText(true);
                                }
                            }

                        }
                    }
                    else
                    {
                        // Shows the last rows ending at the selection. Example: current 9 and rows
                        // 5 draw rows 5 to 9, with the selected row at the bottom.
                        upperBound = Math.Min(receipt.Items.Count, rows);
                        for (int i = 0; i < upperBound; i++)
                        {
                            index = this.current - upperBound + i + 1;
                            item = receipt.Items[index];
                            record = item.Record;
                            float align1 = 42f + height * i;
                            IReceiptItemDraftDisplay rowDisplay = new ReceiptItemDraftDisplayFactory().Create(item, displayManager, e.Graphics, align1, width, align);
                            rowDisplay.Manage();
                            ReceiptDraftHelper receiptItemDisplay = new ReceiptDraftHelper(rowDisplay);
                            if (item.ItemStatusType == ReceiptItemStatusType.Coupon)
                            {
                                e.Graphics.FillRectangle((index == current) ? Brushes.LightSkyGreen : Brushes.SkyBlue, 1f, align1, width, align);
                                translate = 250f;
                            }
                            else
                            {
                                e.Graphics.FillRectangle((index == current) ? Brushes.Orange : record == receipt.Items[current].Record ? Brushes.OrangeLight : Brushes.White, 1f, align1, width, align);
                            }
                            if (item.User == 0)
                            {
                                if (item.ReceiptItemPackagingStatusType == ReceiptItemPackagingStatusType.None)
                                {
                                    e.Graphics.DrawString(PrefixReceiptItemDisplay(record, item), item.Kpos ? Fonts.Bold8Under : Fonts.Bold8, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth + translate, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                else
                                {
                                    e.Graphics.DrawString("◼  " + item.Fiscal.NameItemScreenDisplay, Fonts.Bold8Under, Brushes.Black, new RectangleF(5f, align1 + 5f, width - rowDisplay.NameTextWidth, align - 10f), Formats.LeftEllipsisWrap);
                                }
                                if (item.ItemStatusType == ReceiptItemStatusType.Item)
                                {
                                    if (!record.CountKpos2Locked)
                                    {
                                        receiptItemDisplay.PrimaryCountTextNotKpos2Locked(false);
                                        receiptItemDisplay.SecondaryCountTextNotKpos2Locked(false);
                                    }
                                    else
                                    {
                                        decimal count = record.Count - record.CountKpos2;
                                        receiptItemDisplay.PrimaryCountTextKpos2Locked(false);
                                        receiptItemDisplay.SecondaryCountTextKpos2Locked(false);
                                        e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                    }
                                    if (item.ForcedDiscountApplied)
                                    {
                                        e.Graphics.DrawString(item.ForcedReceiptParameters.ProcenatForsiranogPopusta.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Blue, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (item.DiscountPercent != 0)
                                    {
                                        e.Graphics.DrawString(item.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (record.OriginOff == 1 && item.Fiscal.DiscountPercent != 0)
                                    {
                                        e.Graphics.DrawString(item.Fiscal.DiscountPercent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, record.DiscountBlockType == -2 ? Brushes.Black : Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.Right);
                                    }
                                    else if (record.AcModel == 12)
                                    {
                                        e.Graphics.DrawString("٭", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                    }
                                    else if (record.DiscountBlockType > 0 || record.DiscountBlockType < -1)
                                    {
                                        e.Graphics.DrawString("•", Fonts.Bold10, Brushes.Red, new RectangleF(width - 180f, align1 + 5f, 40f, align - 10f), Formats.LeftEllipsisWrap);
                                    }
                                    receiptItemDisplay.PrimaryPriceText(false);
                                    receiptItemDisplay.PrimaryAmountText();
                                    receiptItemDisplay.SecondaryPriceText(false);
                                }
                            }
                            else
                            {
                                // Voided rows here get the same prefix rules as live rows, in the
                                // struck-through font.
                                e.Graphics.DrawString(PrefixReceiptItemDisplay(record, item), Fonts.Bold8Striked, Brushes.GrayDark, new RectangleF(5f, align1 + 5f, width - 250f, align - 10f), Formats.LeftEllipsisWrap);
                                if (item.ItemStatusType == ReceiptItemStatusType.Item)
                                {
                                    if (!record.CountKpos2Locked)
                                    {
                                        receiptItemDisplay.PrimaryCountTextNotKpos2Locked(true);
                                        receiptItemDisplay.SecondaryCountTextNotKpos2Locked(true);
                                    }
                                    else
                                    {
                                        decimal count = record.Count - record.CountKpos2;
                                        receiptItemDisplay.PrimaryCountTextKpos2Locked(true);
                                        receiptItemDisplay.SecondaryCountTextKpos2Locked(true);
                                        e.Graphics.DrawString("R: " + count.ToString("N3", Albeno.Pos.Formats.Digits.Local), Fonts.Regular8, count == 0 ? Brushes.GrayDark : Brushes.Red, new RectangleF(width - 250f, align1 + 22f, 68f, 12f), Formats.Right);
                                    }
                                    receiptItemDisplay.PrimaryPriceText(true);
                                    receiptItemDisplay.SecondaryPriceText(true);
                                }
                            }

                        }
                    }
                }
                e.Graphics.FillRectangle(Brushes.Red, 1f, this.Height - 41f, width, 40f);
                if (receipt.Kpos2 != null)
                {
                    e.Graphics.DrawImage(Images.Icons, new Rectangle(8, this.Height - 37, 32, 32), 0, receipt.Kpos2.Card == null ? 96 : 128, 32, 32, GraphicsUnit.Pixel);
                }
                e.Graphics.DrawString(displayManager.TotalDraft(receipt.Total).ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Fonts.Bold18, Brushes.White, new RectangleF(10f, this.Height - 36f, width - 20f, 34f), Formats.Center);
                if (!String.IsNullOrEmpty(displayManager.TotalDiscountInfo))
                {
                    e.Graphics.DrawString(displayManager.TotalDiscountInfo, Fonts.Bold8, Brushes.Yellow, new RectangleF(10f, this.Height - 36f, width - 20f, 34f), Formats.TopLeftEllipsisWrap);
                }
                if (receipt.OffUser > 0)
                {
                    e.Graphics.DrawString(receipt.OffUser.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%", Fonts.Regular8, Brushes.White, new RectangleF(width - 80f, this.Height - 36f, 70f, 32f), Formats.Right);
                }
                #endregion
            }

            #region code for check web service

            if (isWebServiceAccessIndicator)
            {
                e.Graphics.FillRectangle(brushes, X + (WIDTH - 10), Y, barWidth + 1, HEIGHT - 13);
                e.Graphics.DrawRectangle(pens, X + (WIDTH - 10), Y, barWidth, HEIGHT - 13);
                e.Graphics.FillRectangle(brushes, X + 4, Y + (HEIGHT - 12) * 2 / 3, barWidth + 1, (HEIGHT - 13) / 3);
                e.Graphics.DrawRectangle(pens, X + 4, Y + (HEIGHT - 12) * 2 / 3, barWidth, (HEIGHT - 13) / 3);
                e.Graphics.FillRectangle(brushes, X + (WIDTH / 2 - 3), Y + (HEIGHT - 11) / 3, barWidth + 1, (HEIGHT - 13) * 2 / 3);
                e.Graphics.DrawRectangle(pens, X + (WIDTH / 2 - 3), Y + (HEIGHT - 11) / 3, barWidth, (HEIGHT - 13) * 2 / 3);

                e.Graphics.FillRectangle(Brushes.GrayLight, 0f, HEIGHT - 5, width, 11f);
                e.Graphics.DrawString(statusWebServiceMessage, Fonts.Regular7, brushesStatusWebServiceText, new RectangleF(258f, 18f, 220f, 32f), Formats.Right);
            }

            #endregion code for check web service

            #region code for showing SCO or Customer Info

            if (isSCOflag.Length > 0)
            {
                e.Graphics.FillRectangle(Brushes.Yellow, new RectangleF(
                    pointF.X - 8,
                    pointF.Y - 9,
                    sizef.Width + 16,
                    sizef.Height + 16));

                e.Graphics.DrawString(isSCOflag, Fonts.Bold8,
                    Brushes.Black,
                    new RectangleF(pointF, sizef),
                    Formats.Right);
            }

            #endregion code for showing SCO or Customer Info
            e.Graphics.DrawRectangle(Pens.GrayDark, 0f, 0f, width, Height - 1f);
        }

        /// <summary>
        /// Hands painting to the method for the current mode; both draw the whole surface
        /// themselves.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (manual)
                OnPaintManual(e);
            else
                OnPaintDefault(e);
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint. Both paint methods clear the
        /// surface themselves, and together with double buffering this avoids flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Rows and row height depend on Height, so they are recomputed on each resize. In default
        /// mode the page is realigned to the new row count.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            CalculateSize();
            if (!manual)
                this.leader = (this.receipt.Items.Count == 0) ? -1 : Leader(this.current);
            Invalidate();
            base.OnSizeChanged(e);
        }

        #region Public methods
        /// <summary>
        /// True while at least one add slot is free; Add and AddAccumulated refuse new rows and
        /// raise LimitCount otherwise.
        /// </summary>
        [Browsable(false)]
        public bool Adds
        {
            get
            {
                return this.AddsFree > 0;
            }
        }

        /// <summary>
        /// A voided row stays in Items and also raises Deleted, so it counts twice. Example: 10
        /// rows with 2 voided give 12, leaving 240 - 12 = 228 free with the default cap.
        /// </summary>
        public int AddsCount
        {
            get
            {
                return this.receipt.Items.Count + this.receipt.Deleted;
            }
        }

        public int AddsFree
        {
            get
            {
                return maxAddsFreeDefault240 - this.AddsCount;
            }
        }

        /// <summary>
        /// Example: 10 rows with 2 voided give 8 live rows.
        /// </summary>
        public int AddsLive
        {
            get
            {
                return receipt.Items.Count - receipt.Deleted;
            }
        }

        [Browsable(false)]
        [DefaultValue(-1)]
        public int Current
        {
            get { return current; }
        }

        /// <summary>
        /// Remaining room under the item cap, counting every row whether voided or not.
        /// </summary>
        public int Capacity
        {
            get { return maxCountItemsDefault250 - receipt.Items.Count; }
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public int Holds
        {
            get { return holds.Count; }
        }

        /// <summary>
        /// Manual mode returns the control's own copy, default mode the copy stored on the receipt,
        /// which travels with it through Hold.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(-1)]
        public int LastCurrent
        {
            get
            {
                if (receipt != null)
                {
                    if (!manual)
                        return receipt.LastCurrent;
                    else
                        return lastCurrent;
                }
                return -1;
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public Receipt Receipt
        {
            get { return receipt; }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public User User
        {
            // Builds the header text as the point date in dd.MM.yyyy form, " - ", then the point
            // name. The paint methods later swap that " - " for the clock text. A null user clears
            // both header texts.
            set
            {
                point = (value == null) ? null : value.Point.Date.ToString("dd.MM.yyyy") + " - " + value.Point.Name;
                user = (value == null) ? null : value.Name;
                Invalidate();
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public ReceiptHandlerType IsSelfScan
        {
            get
            {
                return isselfscan;
            }
            // Besides storing the type, the setter updates the banner caption and the global
            // recovery switch through DisplayIsSeflScan.
            set
            {
                isselfscan = value;
                DisplayIsSeflScan(value);
            }
        }

        /// <summary>
        /// Sets the self-checkout caption when isSco is true. When false, the previous caption is
        /// kept and only measured again. The banner is placed at x 230, unlike the 203 used for
        /// self-scan.
        /// </summary>
        public void DisplayIsSCO(bool isSco)
        {
            if (isSco)
            {
                isSCOflag = DisplayInfoCaption.GetCaption(ReceiptHandlerType.SelfCheckOut);
            }
            sizef = GraphicsHelper.MeasureString(isSCOflag, Fonts.Bold8);
            pointF = new PointF(230, 14);    // place at middle of upper bar
        }
        
        /// <summary>
        /// Any type other than None measures the caption, places it at x 203 and sets the static
        /// DisableReceiptRecoveryManualy flag. None clears that flag, and its caption is still
        /// taken from GetCaption.
        /// </summary>
        private void DisplayIsSeflScan(ReceiptHandlerType type)
        {
            isSCOflag = DisplayInfoCaption.GetCaption(type);
            if (type != ReceiptHandlerType.None)
            {
                sizef = GraphicsHelper.MeasureString(isSCOflag, Fonts.Bold8);
                pointF = new PointF(203, 14);    // place at middle of upper bar
                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = true;
            }
            else
            {
                Albeno.Pos.SCO.Configuration.DisableReceiptRecoveryManualy = false;
            }
            Invalidate();
        }
        
        private bool isEnabled, isEnabledSaved;
        public bool IS_Enabled
        {
            get
            {
                return isEnabled;
            }
            // The backing field is set before Enabled, so the OnEnabledChanged raised by the
            // Enabled setter already sees the new IS_Enabled when it compares it with
            // isEnabledSaved.
            set
            {
                isEnabled = value;
                Enabled = isEnabled;
                Invalidate();
                if (CurrentChanged != null)
                {
                    CurrentChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Hard removal, unlike voiding: the row leaves the list and its record leaves the manager,
        /// and Deleted and the total are not changed. current drops by one whatever the row's
        /// position. Exceptions are swallowed and the list is repainted at once.
        /// </summary>
        public void RemoveItem(ReceiptItem item)
        {
            try
            {
                current -= 1;
                this.Receipt.Items.Remove(item);
                manager.RemoveRecord(item.Record);
                Refresh();
            }
            catch
            { } 
        }

        /// <summary>
        /// Measures text without a control by drawing into a throwaway 1×1 bitmap. The bitmap and
        /// its Graphics are disposed before the size is returned.
        /// </summary>
        public static class GraphicsHelper
        {
            public static SizeF MeasureString(string s, Font font)
            {
                SizeF result;
                using (var image = new Bitmap(1, 1))
                {
                    using (var g = System.Drawing.Graphics.FromImage(image))
                    {
                        result = g.MeasureString(s, font);
                    }
                }
                return result;
            }
        }

        #endregion Public declarartions
    }
}
