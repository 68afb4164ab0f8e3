using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Hosts;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>
    /// Till 1 logged on at the SQL stand-in of the PosData collection as the main window does it
    /// (Master.passwordStart_EditsEnter): Host made with the window's callbacks, the clerk's log-on, the settings the
    /// test gives the sector, the test printer ("fp000"), the receipt (Receipts) and its modifiers
    /// (ReceiptModifiersManager, refreshed from the stand-in's discounts).
    /// </summary>
    internal sealed class Till
    {
        internal readonly MainWindow Window = new MainWindow();
        internal readonly IPosConfiguration Configuration;
        internal readonly Host Host;
        internal readonly IFiscal Fiscal = Fiscals.Get("fp000", null, null, null);
        internal readonly Receipts Receipts = new Receipts();
        internal readonly ReceiptModifiersManager Modifiers;

        /// <param name="sector">what the back office set for the sector, applied after the log-on</param>
        internal Till(Action<Host> sector)
        {
            Configuration = new PosConfigurationManagerFactory().Create().Create();
            Configuration.PosNumber = 1;
            Host = new Host(Configuration, null, Window, null, Window, Window);
            Assert.Null(Host.GetStaticItems());
            Setup.Initialize(Host.ConnectionString);
            ProfitAppTests.LogOn(Host, Albeno.Tests.Support.Ports.Free());
            sector(Host);
            ReceiptObjectsFactory.Initialize(Fiscal, null);
            Receipts.PassConnectionString(Host.ConnectionString);
            Receipts.User = Host.User;
            Modifiers = new ReceiptModifiersManager(Host);
            Receipts.AcceptorsManager = Modifiers;
            Modifiers.RefreshGlobal(Receipts, new DiscountForcedConfigurationCollection());
            Modifiers.RefreshModifiers(Receipts);
        }

        /// <summary>A setting of the sector (a static item) as the back office sets it.</summary>
        internal static void Set(Host host, StaticItemType type, StaticItemDataType dataType, string value)
        {
            host.User.Point.StaticItems[type] = new StaticItem(type, dataType, value);
        }

        /// <summary>An item of the stand-in's catalog on the receipt, as the main window records a shortcut (Host.Record, type 1).</summary>
        internal void Add(int ptr, decimal count)
        {
            var record = ReceiptObjectsFactory.Instance.CreateRecord();
            var item = ReceiptObjectsFactory.Instance.CreateItem();
            Assert.Null(Host.Record(record, item, 1, ptr, null, 0));
            item.Count = count;
            Assert.Null(Receipts.Add(record, item, Host.User.Point.StaticItems.GetInteger(StaticItemType.DifferentItemTypesOnReceipt), null));
        }

        /// <summary>The bill's close (Master.buttonPaids_Clicked): the modifiers on the receipt, its draft, the modifiers on the draft.</summary>
        internal Draft Close()
        {
            Modifiers.ModifyReceipt(BillClosingType.Normal, Receipts.Receipt);
            Draft draft = Receipts.Draft();
            Modifiers.ModifyDraft(BillClosingType.Normal, draft);
            return draft;
        }
    }

    /// <summary>What the main window answers the receipt modifiers: the StartLife card its StartLife manager read and
    /// the top-up the cashier enters in the StartLifePayment dialog (Master.AskForBuffer, Master.AskForCount), and the
    /// discounts' messages to the cashier (Master.Report), kept here.</summary>
    internal sealed class MainWindow : IGetCountDiscountPerformer, IGetBufferDiscountPerformer, IDiscountReporter
    {
        internal IStartLifeManage StartLife = new StartLifeManageNull();
        internal readonly List<string> Reported = new List<string>();

        public void Report(int ptr, string message) => Reported.Add(message);

        public IGetBufferDiscountPerformerParameter AskForBuffer() => StringBufferParametersConverter.Convert(StartLife);

        public decimal AskForCount(IGetBufferDiscountPerformerParameter buffer, decimal totalReceipt)
        {
            using (var dialog = new StartLifePayment(buffer, totalReceipt))
            {
                dialog.ShowDialog();
                return dialog.DialogResult == DialogResult.OK && dialog.TotalAmount > 0 ? dialog.TotalAmount : 0m;
            }
        }
    }
}
