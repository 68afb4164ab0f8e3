#define OPTIMIZED_RECEIPT_PRINT

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Albeno.Pos.Discounts;
#if EP
using Albeno.Pos.Protocol;
#else
#endif
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Configuration;
using Button=Albeno.Pos.UI.Controls.Button;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms
{
	partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, Discounts.IGetCountDiscountPerformer, Discounts.IGetBufferDiscountPerformer
	{
        #region SCO

#if DUPLICATE // AddItemSCO is built from Master.ScoLaneOperations.cs
        private string AddItemSCO(string barkod, decimal countAdd, out Albeno.Pos.SCO.ItemDetails addItem, out Albeno.Pos.SCO.getItemsDetailsResponceData getItemsDetailsResponceData, out ReceiptRecord record, out ReceiptItem receiptItem)
        {
            int sifra = (int)Albeno.Pos.Devices.Fiscals.BarCode.EAN_13_PLU;
            string greska = string.Empty;
            bool waga = false;

            if (Regex.IsMatch(barkod, host.Scales.Regular))
            {

                int gr = int.Parse(barkod.Substring(2, 5));
                int miliGr = int.Parse(barkod.Substring(7, 5));
                barkod = gr.ToString();
                countAdd = (decimal)miliGr;
                waga = true;
            }
            else
                if (Regex.IsMatch(barkod, host.Scales.RegularSpecial))
                {
                    int ggr = int.Parse(barkod.Substring(0, 7));
                    int mmiliGr = int.Parse(barkod.Substring(7, 5));
                    barkod = ggr.ToString();
                    countAdd = (decimal)mmiliGr;
                    waga = true;
                }
            else
            {
                Match barcodeINTERNAL = new Regex("^8[0-9]{18}$").Match(barkod);
                if (barcodeINTERNAL.Success)
                {
                    try
                    {
                        sifra = (int)Albeno.Pos.Devices.Fiscals.BarCode.Internal_Original;
                    }
                    catch (System.ArgumentException)
                    {
                        greska = Strings.List[431];
                    }
                    waga = true;
                }
            }

            addItem = new Albeno.Pos.SCO.ItemDetails();
            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
            record = ReceiptObjectsFactory.Instance.CreateRecord();
            receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
            if (greska.Length > 0)
            {
                return greska;
            }

            Errors error = countAdd == (decimal)0
                    ? host.Record(record, receiptItem, sifra, 0, barkod, 0)
                    : host.Record(record, receiptItem, sifra, 0, barkod, 0, countAdd, 0, 0);

            if (sifra == (int)Albeno.Pos.Devices.Fiscals.BarCode.Internal_Original)
            {
                receiptItem.BarcodeOriginal = barkod;
                countAdd = 0;
            }

            if ((record.Flags & (long)RecordFlags.Fiscal) == (long)RecordFlags.Fiscal)
            {
                if (waga)
                {
                    if ((record.Flags & (long)RecordFlags.RoundTotal) == (long)RecordFlags.RoundTotal)
                    {
                        receiptItem.Count = countAdd == (decimal)0 ? decimal.Round(receiptItem.Count * this.promptMaster.Count, 3, MidpointRounding.AwayFromZero)
                            : countAdd / 1000;
                    }
                    else
                        if (posConfiguration.QuantityWeightBarcodes == QuantityWeightBarcodeType.Quantity)
                    {
                        receiptItem.Count = countAdd;
                    }
                    else
                        if (countAdd == (decimal)0)
                    {
                        receiptItem.Count = decimal.Round(receiptItem.Count * this.promptMaster.Count, 3, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        receiptItem.Count = countAdd / (record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                    }
                }
            }
            bool countValid = receiptItem.Count > 0 && Fiscals.Count(receiptItem.Count).Length < 6;
            if (!countValid && posConfiguration.Split == SplitType.Split)
            {
                return "Prodaja artikla nije moguca. Neregularna tezina";
            }
            if (error == null)
            {
                decimal count = receiptItem.Count;
                addItem.itemAmount = receiptItem.Count.ToString("N2", Formats.Digits.LocalFull);
                addItem.itemDescription = (record.Fiscal.Name);
                addItem.itemId = (record.Ptr.ToString());
                decimal referencePricePerUnit = record.Price * 100;
                decimal itemPrice = decimal.Round(record.Price * count, 2, MidpointRounding.AwayFromZero) * 100;

                addItem.itemPrice = ((int)(itemPrice));
                addItem.optionalAmountInfo = ("KG");
                addItem.referencePricePerUnit = ((int)(referencePricePerUnit));
                addItem.referenceUnit = ((record.Flags & (long)RecordFlags.Weight) == (long)RecordFlags.Weight ? "KG" : "KO");

                itemPrice = itemPrice / 100;
                itemPrice = (decimal)(Math.Round(itemPrice, 2)) * 100;

                addItem.itemPrice = ((int)(itemPrice));

                referencePricePerUnit = referencePricePerUnit / 100;
                referencePricePerUnit = (decimal)(Math.Round(referencePricePerUnit, 2)) * 100;
                addItem.referencePricePerUnit = ((int)(referencePricePerUnit));
                if (record.IsMeasurable)
                {
                    decimal securityWeight = receiptItem.Count * 1000;
                    addItem.securityWeight = ((int)(securityWeight));
                }

                if (record.Item18Plus == true)
                {
                    addItem.minimumCustomerAge = (18);
                }

                return string.Empty;
            }
            else
            {
                return "Prodaja artikla nije moguca." + getCleanStringNonDiacritics(error.Message);
            }
        }
#endif

#if DUPLICATE // InsertItemSCO is built from Master.ScoLaneOperations.cs
        private string InsertItemSCO(decimal countAdd, ReceiptRecord record, ReceiptItem receiptItem, short pair)
        {
            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
            int ptr = 0;
            decimal count = countAdd;


            const short maxCountBefore = 10;
            const int maxDecimals = 4;
            decimal amount = (int)count;
            decimal rest = count - amount;

            if (((posConfiguration.Split == SplitType.Split
                && count >= maxCountBefore)
                && Fiscals.Count(rest).Length > maxDecimals))
            {
                if (receiptsMaster.Capacity > 1)
                {
                    ReceiptItem ri = receiptItem.Copy();
                    receiptItem.Pair = receiptsMaster.Receipt.Items.Count + 1;
                    ri.Pair = receiptsMaster.Receipt.Items.Count;
                    this.OnRecord(record, receiptItem, amount, false);
                    this.OnRecord(record, ri, count - amount, false);
                }
                else
                {
                    ptr = 139;
                }
            }
            else
            {
                ptr = this.OnRecord_SCO(record, receiptItem, count, (pair == -1));
            }

            if (ptr > 0)
            {
                return Strings.List[ptr];
            }

            return string.Empty;
        }
#endif

#if DUPLICATE // VoidItemSCO is built from Master.ScoLaneOperations.cs
        public string VoidItemSCO(string barkod, string amount)
        {
            string greska = string.Empty;

            decimal count = (decimal)decimal.Parse(amount);
            bool waga = false;

            if (receiptsMaster.Receipt.Total > 0)
            {

                string barkodS = barkod;
                int br = -1;
                decimal countUlaz = 0;
                foreach (ReceiptItem action in receiptsMaster.Receipt.Items)
                {
                    if (Regex.IsMatch(barkod, host.Scales.Regular))
                    {
                        int gr = int.Parse(barkod.Substring(2, 5));
                        int miliGr = int.Parse(barkod.Substring(7, 5));
                        barkodS = gr.ToString();
                        count = (decimal)miliGr;
                        waga = true;
                    }
                    else if (Regex.IsMatch(barkod, host.Scales.RegularSpecial))
                    {
                        int ggr = int.Parse(barkod.Substring(0, 7));
                        int mmiliGr = int.Parse(barkod.Substring(7, 5));
                        barkodS = ggr.ToString();
                        count = (decimal)mmiliGr;
                        waga = true;
                    }
                    if (waga && action.Record.Barcode == barkodS && (action.Record.Flags & (long)RecordFlags.Fiscal) == (long)RecordFlags.Fiscal)
                    {
                        if ((action.Record.Flags & (long)RecordFlags.RoundTotal) == (long)RecordFlags.RoundTotal)
                        {
                            count = count == (decimal)0 ? decimal.Round(action.Count * this.promptMaster.Count, 3, MidpointRounding.AwayFromZero)
                                : count / 1000;
                        }
                        else
                        {
                            if (posConfiguration.QuantityWeightBarcodes != QuantityWeightBarcodeType.Quantity)
                            {
                                count = count / (decimal)(action.Record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                            }
                        }
                    }

                    br++;
                    if (action.Record.Barcode == barkodS)
                    {
                        if (action.DateUser.Year < 2000)//stavku koju stornira, prilikom dodavanja nije imala setovan datauser(ostala stavka gde ce se smanjiti broj)
                        {
                            if ((count <= action.Count && System.Math.Round(count) == count) || (count == action.Count))
                            {
                                countUlaz = action.Count - count;
                                barkodS = action.Record.Barcode;
                                ReceiptItem receiptItem = (ReceiptItem)this.receiptsMaster.Receipt.Items[br];
                                Refresh();

                                var addsFree = receiptItem.Pair > -1 && receiptItem.Pair < this.receiptsMaster.Receipt.Items.Count ? 2 : 1;

                                int ptr = host.User.Ptr;
                                if (this.receiptsMaster.AddsFree < addsFree)
                                {
                                    ResetControls();
                                }
                                else
                                {
                                    greska = this.receiptsMaster.Delete(ptr, action, true);
                                }

                                receiptModifiersManager.Reverse();

                                break;
                            }
                            else
                            {
                                if ((decimal)((int)count) == action.Count)
                                {
                                    int pair = action.Pair;
                                    if (pair > -1 && pair < this.receiptsMaster.Receipt.Items.Count)
                                    {
                                        ReceiptItem receiptItem = (ReceiptItem)this.receiptsMaster.Receipt.Items[pair];
                                        Refresh();
                                        if (receiptItem.Count + action.Count == count)
                                        {
                                            var addsFree = receiptItem.Pair > -1 && receiptItem.Pair < this.receiptsMaster.Receipt.Items.Count ? 2 : 1;

                                            int ptr = host.User.Ptr;
                                            if (this.receiptsMaster.AddsFree < addsFree)
                                            {
                                                ResetControls();
                                            }
                                            else
                                            {
                                                greska = this.receiptsMaster.Delete(ptr, action, true);
                                            }

                                            receiptModifiersManager.Reverse();

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (countUlaz > 0)
                {
                    string greskaAdd = AddItemCountSCO(barkodS, countUlaz, out getItemsDetailsResponceData);
                    if (greskaAdd.Length > 0)
                    {
                        greska = greskaAdd;
                    }
                    ModifierSCO();
                }
            }

            return greska;
        }
#endif

        public string VoidItemRecover(string barkod, string amount, ReceiptRecord record, ReceiptItem receiptitem)
        {
            string greska = string.Empty;

            decimal count = (decimal)decimal.Parse(amount);
            bool waga = false;
            OnRecord_SCO(record, receiptitem, count, false);
            if (receiptsMaster.Receipt.Total > 0)
            {

                string barkodS = barkod;
                int br = -1;
                foreach (ReceiptItem action in receiptsMaster.Receipt.Items)
                {
                    if (Regex.IsMatch(barkod, host.Scales.Regular))
                    {
                        int gr = int.Parse(barkod.Substring(2, 5));
                        int miliGr = int.Parse(barkod.Substring(7, 5));
                        barkodS = gr.ToString();
                        count = (decimal)miliGr;
                        waga = true;
                    }
                    else if (Regex.IsMatch(barkod, host.Scales.RegularSpecial))
                    {
                        int ggr = int.Parse(barkod.Substring(0, 7));
                        int mmiliGr = int.Parse(barkod.Substring(7, 5));
                        barkodS = ggr.ToString();
                        count = (decimal)mmiliGr;
                        waga = true;
                    }
                    if (waga && action.Record.Barcode == barkodS && (action.Record.Flags & (long)RecordFlags.Fiscal) == (long)RecordFlags.Fiscal)
                    {
                        if ((action.Record.Flags & (long)RecordFlags.RoundTotal) == (long)RecordFlags.RoundTotal)
                        {
                            count = count == (decimal)0 ? decimal.Round(action.Count * this.promptMaster.Count, 3, MidpointRounding.AwayFromZero)
                                : count / 1000;
                        }
                        else
                        {
                            if (posConfiguration.QuantityWeightBarcodes != QuantityWeightBarcodeType.Quantity)
                            {
                                count = count / (decimal)(action.Record.Price * (decimal)Math.Pow(10, host.Scales.Digits));
                            }
                        }
                    }

                    br++;
                    if (action.Record.Barcode == barkodS)
                    {
                        if (action.DateUser.Year < 2000)//stavku koju stornira, prilikom dodavanja nije imala setovan datauser(ostala stavka gde ce se smanjiti broj)
                        {
                            barkodS = action.Record.Barcode;
                            ReceiptItem receiptItem = (ReceiptItem)this.receiptsMaster.Receipt.Items[br];
                            Refresh();
                            var addsFree = receiptItem.Pair > -1 && receiptItem.Pair < this.receiptsMaster.Receipt.Items.Count ? 2 : 1;

                            int ptr = host.User.Ptr;
                            if (this.receiptsMaster.AddsFree < addsFree)
                            {
                                ResetControls();
                            }
                            else
                            {
                                greska = this.receiptsMaster.Delete(ptr, action, true);
                            }

                            receiptModifiersManager.Reverse();

                            break;
                        }
                    }
                }
            }

            return greska;
        }

#if DUPLICATE // AddItemCountSCO is built from Master.ScoLaneOperations.cs
        private string AddItemCountSCO(string barkod, decimal count, out Albeno.Pos.SCO.getItemsDetailsResponceData getItemsDetailsResponceData)
        {
            int ptr = 0;
            getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();


            ReceiptRecord record = ReceiptObjectsFactory.Instance.CreateRecord();
            ReceiptItem receiptItem = ReceiptObjectsFactory.Instance.CreateItem();
            Errors error1 = host.Record(record, receiptItem, (int)Albeno.Pos.Devices.Fiscals.BarCode.EAN_13_PLU, 0, barkod, 0, count, 0, 0);
            if (error1 == null)
            {
                ptr = OnRecord_SCO(record, receiptItem, count, true);
                if (ptr > 0)
                {
                    return Strings.List[ptr];
                }

                return string.Empty;
            }
            else
            {
                return Strings.List[74] + "\n" + error1.Message;
            }
        }
#endif

#if DUPLICATE // SessionOffSCO is built from Master.ScoLaneOperations.cs
        public string SessionOffSCO()
        {
            string error = string.Empty;
            if (receiptsMaster.Receipt.Items.Count == 0 && receiptsMaster.Holds == 0)
            {
                MethodInvoker methodInvoker = delegate
                {
                    // Procedura zatvaranja smene je podijeljena u tri cjeline.
                    // 1. Odjava smene na centralnom serveru
                    // 2. Ispis zaključka za šefa jedinice
                    // 3. Odjava kasira

                    if (host.User != null)
                    {
                        Errors e;

                        if ((e = host.Sessoff(host.User.Session.Ptr)) == null)
                        {

                            // 1. Notifikacija centralnog servera
                            bool serverResponse = true;

                            if (host.Server != null)
                            {
                                var request = new Albeno.Pos.Hosts.RequestOnDemandFactory().Create(host, agentIp);
                                if (request.Request() == false)
                                {
                                    error = Strings.List[106] + " - " + Strings.List[108];
                                    serverResponse = false;
                                }
                            }
                            // 2. Otvaranje ladjice sa novcem + ispis za unitmanager-a
                            if (posConfiguration.SessionClose != SessionCloseType.None)
                            {
                                fiscal.Drawer();
                                this.SkipDocument();
                                if (posConfiguration.SessionClose == SessionCloseType.OpenDrawerAndPrintDocument)
                                {
                                    StringCollection stringCollection1 = new StringCollection();
                                    stringCollection1.Add(host.User.Point.Sector.Unit.Name);
                                    stringCollection1.Add(host.User.Point.Sector.Name);
                                    stringCollection1.Add(host.User.Point.Name);
                                    stringCollection1.Add(Strings.List[185]);
                                    stringCollection1.Add(Strings.List[52].ToUpper());
                                    stringCollection1.Add(Strings.List[185]);
                                    string sesiaId = host.User.Session.Id.ToString().ToUpper();
                                    stringCollection1.Add(sesiaId.Substring(0, 30));
                                    stringCollection1.Add(sesiaId.Substring(30, 6));
                                    stringCollection1.Add(string.Empty);
                                    if (serverResponse)
                                    {
                                        stringCollection1.Add(Strings.List[202]);
                                    }
                                    stringCollection1.Add(DateTime.Now.ToString("dd.MM.yyyy-HH:mm"));
                                    stringCollection1.Add(Strings.List[185]);
                                    stringCollection1.Add("[" + host.PosNumber.ToString(CultureInfo.InvariantCulture) + "]");
                                    stringCollection1.Add(host.User.Name);
                                    if (fiscal.PrintNonFiscalReceipt(null, stringCollection1) != null)
                                        this.SkipDocument();
                                }
                            }
                            Albeno.Pos.Hosts.Finish finish;
                            if (Setup.Get("pos.temporaryLocal", 0) == 1)
                            {
                                finish = new Albeno.Pos.Hosts.Finish();
                                if (host.Finish(finish, new DateTime(1800, 1, 1)) == null)
                                {
                                    foreach (var v in finish.Sessions)
                                    {
                                        host.Sessoff(v.Ptr);
                                    }
                                }
                            }
                            Setup.Set("pos.temporaryLocal", 0);
                            buttonLocal.Enabled = true;

                            // 3. Odjava kasira

                            digitsStart.OnDelete();
                            Ptr = 0;
                            fiscal.Display(Strings.List[117]);
                            secondaryDisplay.Display(Strings.List[117], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

                            groupsMaster.List = null;

                            IdleManagerContext.Current.Stop();
                            this.pageStart.BringToFront();

                            host.User.Groups.Clear();
                            EftLogoff();
                            EftCloseDay();
                            host.User = null;
                        }
                        else
                        {
                            error = e.Message;
                        }
                    }
                    else
                    {
                        error = "Ne postoji kasir za odjavu";
                    }
                };

                this.Invoke(methodInvoker);
            }
            else
            {
                error =  "Postoje stavke računa. Opcija nije dostupa.";
            }

            return error;
        }
#endif

#if DUPLICATE // ValidateFiscalCommandsSCO is built from Master.ScoLaneOperations.cs
        public string ValidateFiscalCommandsSCO(string credentials)
        {
            string error = string.Empty;
            error = Albeno.Pos.UI.Forms.Rights.ValidateRightsSCO(host, Right.Reports, Strings.List[53], credentials);
            return error;
        }
#endif

#if DUPLICATE // ValidateFiscalSCO is built from Master.ScoLaneOperations.cs
        public string ValidateFiscalSCO(string credentials, string commandFiscal, string dateFrom, string dateTo)
        {
            string greska = string.Empty;
            int departmentId = 0;

            try
            {
                if (this.company == null || this.company.DepartmentId <= 0)
                {
                    this.company = new CompanyData();
                    host.GetCompanyData(this.posConfiguration.PosNumber, this.company);
                }

                departmentId = this.company.DepartmentId;
            }
            catch
            {
                departmentId = 0;
            }


            greska = string.Empty;
            if (commandFiscal.ToUpper() == "X")
            {
                greska = Reports.OnReportsSCO_X(this.host, this.fiscal, agentIp);
            }
            else
                if (commandFiscal.ToUpper() == "Z")
            {
                greska = Reports.OnReportsSCO_Z(this.host, this.fiscal, agentIp, departmentId, this.posConfiguration.Printer.Name);
            }
            else
                if (commandFiscal.ToUpper().StartsWith("KV"))
            {
                greska = Albeno.Pos.UI.Forms.Rights.ValidateRightsSCO(host, Right.TakingInTime, Strings.List[218], credentials);
                if (greska.Length > 0 && greska.StartsWith("#"))
                {
                    greska = Reports.OnReportsSCO_OnTimes(this.host, this.fiscal, agentIp, commandFiscal.ToUpper() == "KV-" ? true : false);
                }
            }
            else
                if (commandFiscal.ToUpper() == "PZ")
            {
                greska = SessionOffSCO();
            }
            else
                if (commandFiscal.ToUpper() == "PI")
            {
                greska = Reports.OnReportsSCO_Period(this.fiscal, dateFrom, dateTo);
            }

            return greska;
        }
#endif

#if DUPLICATE // LogonSCO is built from Master.ScoLaneOperations.cs
        public string LogonSCO(string password)
        {
            string retval = string.Empty;

            MethodInvoker methodInvoker = delegate
            {
                foreach (char c in password)
                {
                    digitsStart.OnDigit(c);
                }

                retval = passwordStartSCO(password);
            };

            this.Invoke(methodInvoker);

            return retval;
        }
#endif

#if DUPLICATE // OnGetItemsSCO is built from Master.ScoLaneOperations.cs
        private string OnGetItemsSCO(decimal Storno, string barkod, out Albeno.Pos.SCO.ItemEntry[] itementry, out decimal totalOriginal, out Albeno.Pos.SCO.TextEntry[] textentry)
        {

            string greska = string.Empty;
            itementry = null;
            textentry = null;
            string account = "POPUST/STORNO";
            var textEntrie = new Albeno.Pos.SCO.TextEntry();
            totalOriginal = 0;
            try
            {
                RedeemOfferCheck();

                AddLoyaltyCardValidatorCoupons();

                const BillClosingType closingType = BillClosingType.Normal;

                receiptModifiersManager.ModifyReceipt(closingType, receiptsMaster.Receipt);

                Draft draft = receiptsMaster.Draft();

                int EANBarcodeScan = -1;
                try
                {
                    foreach (ReceiptRecord receiptRecord in receiptsMaster.Receipt.Records)
                    {
                        string barcode = receiptRecord.Barcode;
                        if (Regex.IsMatch(barkod, host.Scales.Regular) && barcode.Length < 6 && int.Parse(barkod.Substring(2, 5)) == int.Parse(barcode))
                        {
                            EANBarcodeScan = receiptRecord.Ean;
                            break;
                        }
                        if (Regex.IsMatch(barkod, host.Scales.RegularSpecial) && barcode.Length < 8 && int.Parse(barkod.Substring(0, 7)) == int.Parse(barcode))
                        {
                            EANBarcodeScan = receiptRecord.Ean;
                            break;
                        }
                        if (barcode == barkod)
                        {
                            EANBarcodeScan = receiptRecord.Ean;
                            break;
                        }
                    }
                }
                catch
                {
                    EANBarcodeScan = -1;
                }

                //azuriranje stavki ispod reda oznacenog za brisanje
                int flag = -1;
                Albeno.Pos.SCO.ItemEntry pom = null;//stavka koja se storno
                int iterPom = -1;
                bool fleg = false;//stavka koja se storno

                Errors e = this.ModifyDraft(draft, closingType);
                if (e != null)
                {
                    if (e.Ptr != 207)
                    {
                        return Strings.List[894] + ": " + e.Message;
                    }
                    greska = e.Message + "#MSG207#";
                }
                int count = 0, count1 = 0;

                itementry = new Albeno.Pos.SCO.ItemEntry[draft.Items.Count];
                Albeno.Pos.SCO.TextEntry[] textentry1 = new Albeno.Pos.SCO.TextEntry[draft.Items.Count];

                if (Storno > 0)
                {
                    for (int i = 0; i < draft.Items.Count; i++)
                    {
                        if (draft.Items[i].Ean == EANBarcodeScan)
                        {
                            DateTime datasett = draft.Items[i].DateUser;
                            if (datasett.Year < 2000)
                            {
                                fleg = true;
                                break;
                            }
                        }
                    }
                }

                //za svaku stavku proveravam da li postoji promene, ako postoje u zadnji red upisujem negativan iznos (ta vrednost se oduzima)
                for (int i = 0; i < draft.Items.Count; i++)
                {
                    if ((draft.Items[i].Ean == EANBarcodeScan) && pom == null)
                    {
                        if ((Storno > 0 && fleg == false) ? draft.Items[i].Count == -1 * Storno : draft.Items[i].DateUser.Year < 2000)
                        {
                            pom = new Albeno.Pos.SCO.ItemEntry();
                            pom.entryId = (count).ToString();
                            pom.itemAmount = (draft.Items[i].Count.ToString());
                            pom.itemDescription = (draft.Items[i].Fiscal.Name);
                            pom.itemId = (draft.Items[i].Ptr.ToString());
                            decimal referencePricePerUnit = draft.Items[i].Fiscal.Price * 100;
                            decimal itemPrice = decimal.Round(draft.Items[i].Fiscal.Price * draft.Items[i].Count, 2, MidpointRounding.AwayFromZero) * 100;

                            pom.itemPrice = ((int)(itemPrice));
                            pom.referencePricePerUnit = ((int)(referencePricePerUnit));
                            pom.referenceUnit = ((draft.Items[i].Flags & (long)RecordFlags.Weight) == (long)RecordFlags.Weight ? "KG" : "KO");
                            pom.isVoidable = true;

                            itemPrice = itemPrice / 100;
                            itemPrice = (decimal)(Math.Round(itemPrice, 2)) * 100;

                            pom.itemPrice = ((int)(itemPrice));

                            referencePricePerUnit = referencePricePerUnit / 100;
                            referencePricePerUnit = (decimal)(Math.Round(referencePricePerUnit, 2)) * 100;
                            pom.referencePricePerUnit = ((int)(referencePricePerUnit));
                            totalOriginal += Decimal.Round(draft.Items[i].Count * draft.Items[i].Fiscal.Price, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                            continue;
                        }
                    }

                    flag++;
                    count1++;
                    count++;
                    Albeno.Pos.SCO.ItemEntry u = new Albeno.Pos.SCO.ItemEntry();
                    u.entryId = (count).ToString();
                    u.itemAmount = (draft.Items[i].Count.ToString());
                    u.itemDescription = (draft.Items[i].Fiscal.Name);
                    u.itemId = (draft.Items[i].Ptr.ToString());
                    decimal referencePricePerUnit1 = draft.Items[i].Fiscal.Price * 100;
                    decimal itemPrice1 = decimal.Round(draft.Items[i].Fiscal.Price * draft.Items[i].Count, 2, MidpointRounding.AwayFromZero) * 100;

                    u.itemPrice = ((int)(itemPrice1));
                    u.referencePricePerUnit = ((int)(referencePricePerUnit1));
                    u.referenceUnit = ((draft.Items[i].Flags & (long)RecordFlags.Weight) == (long)RecordFlags.Weight ? "KG" : "KO");
                    u.isVoidable = true;

                    itemPrice1 = itemPrice1 / 100;
                    itemPrice1 = (decimal)(Math.Round(itemPrice1, 2)) * 100;
                    u.itemPrice = ((int)(itemPrice1));

                    referencePricePerUnit1 = referencePricePerUnit1 / 100;
                    referencePricePerUnit1 = (decimal)(Math.Round(referencePricePerUnit1, 2)) * 100;
                    u.referencePricePerUnit = ((int)(referencePricePerUnit1));
                    if (draft.Items[i].Count < 0)
                    {
                        iterPom++;
                        account = "STORNO";
                        textEntrie = new Albeno.Pos.SCO.TextEntry();
                        var retVal = new Albeno.Pos.SCO.MessageJSON();
                        retVal.translatableTextParams = emptystringJSON;
                        retVal.untranslatableText = account;
                        retVal.translatableTextKey = string.Empty;
                        textEntrie.message = retVal;
                        textEntrie.position = "2";
                        textEntrie.seqNr = count;
                        count++;
                        textentry1[iterPom] = textEntrie;
                        u.isVoidable = false;
                    }
                    else if (draft.Items[i].Fiscal.Price != draft.Items[i].Fiscal.OriginalPrice && draft.Items[i].Fiscal.OriginalPrice != 0)
                    {
                        iterPom++;
                        account = "POPUST";
                        textEntrie = new Albeno.Pos.SCO.TextEntry();
                        var retVal1 = new Albeno.Pos.SCO.MessageJSON();
                        retVal1.translatableTextParams = emptystringJSON;
                        retVal1.untranslatableText = account;
                        retVal1.translatableTextKey = string.Empty;
                        textEntrie.message = retVal1;
                        textEntrie.position = "2";
                        textEntrie.seqNr = count;
                        count++;
                        textentry1[iterPom] = textEntrie;
                    }
                    u.seqNr = count;
                    totalOriginal += Decimal.Round(draft.Items[i].Count * draft.Items[i].Fiscal.Price, Devices.ThermalPrinter.RoundDecimalsConfiguration.NumberOfDecimals, MidpointRounding.AwayFromZero);
                    itementry[flag] = u;
                }

                if (pom != null)
                {
                    count1++;
                    count++;
                    pom.seqNr = count;
                    pom.entryId = count.ToString();
                    itementry[itementry.Length - 1] = pom;
                }

                if (iterPom > -1)
                {
                    textentry = new Albeno.Pos.SCO.TextEntry[iterPom + 1];
                    for (int i = 0; i < iterPom + 1; i++)
                    {
                        textentry[i] = textentry1[i];
                    }
                }

                receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
                var iModifier = receiptModifiersManager as Albeno.Pos.LoyaltyWeb.IReceiptModifierError;
                if (iModifier != null && iModifier.ErrorOccurred != null)
                    greska = iModifier.ErrorOccurred.Message;
            }
            catch
            {
                return "ERROR";
            }


            return greska;
        }
#endif

#if DUPLICATE // GetItemsSCO is built from Master.ScoLaneOperations.cs
        private string GetItemsSCO(decimal Storno, string barkod, out Albeno.Pos.SCO.ItemEntry[] itementry, out decimal totalOriginal, out Albeno.Pos.SCO.TextEntry[] textentry)
        {
            var retVal = OnGetItemsSCO(Storno, barkod, out itementry, out totalOriginal, out textentry);
            unusedBarcodesChecked = false;
            receiptModifiersManager.ReverseReceipt(receiptsMaster.Receipt);
            pointItems = null;
            this.pointItemsCouponDiscount.Clear();

            if (this.ILoyaltySuperCardRedeemOffer != null)
            {
                this.ILoyaltySuperCardRedeemOffer.Deactivate(true);
            }

            ResetBillDiscountChoice();
            
            return retVal;
        }
#endif

#if DUPLICATE // CashPaySCO_AAA is built from Master.ScoLaneOperations.cs
        private void CashPaySCO_AAA(string sss)
        {
            try
            {
                MethodInvoker methodInvoker = delegate
                {
                    List<SCO.PaymentTypeSCO> listaPaymentTypeSCO = new List<SCO.PaymentTypeSCO> { };
                    this.PaymentTypeAmount.Add(new SCO.PaymentTypeSCO(SCO.PaymentsSCO.Cash, 0, string.Empty));

                    if (!fiscal.FlagZeroPrint || host.User.Point.Sector.ZeroPrint == 0)
                    {
                        if (host.User.Rights[Right.DraftFiscal])
                        {
                            if (!Permit.Show(this, Strings.List[88], Strings.List[89]))
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (RightsUser(Right.DraftFiscal, Strings.List[194]) == 0)
                            {
                                return;
                            }
                        }

                        Draft draft = receiptsMaster.Draft();

                        Errors e = null;
                        if (draft.Items.Count > 0)
                        {
                            e = host.Draft(draft, false, trainingMode == TrainingModeFiscalType.TrainingLite, null);
                        }

                        if (e == null)
                        {
                            OnDraft(draft);
                            ResetControls();
                        }
                    }
                    else
                    {
                        PaymentCombineSCO_AAA(listaPaymentTypeSCO);
                    }
                };

                this.Invoke(methodInvoker);
            }
            catch (Exception)
            {
            }
        }
#endif

#if DUPLICATE // VoidBillSCO_AAA is built from Master.ScoLaneOperations.cs
        private void VoidBillSCO_AAA()
        {
            try
            {
                MethodInvoker mi = delegate
                {
                    int ptr = RightsUser(Right.Clear, Strings.List[54]);
                    receiptsMaster.Reset(ptr);
                };

                this.Invoke(mi);
            }
            catch (Exception)
            {
            }
        }
#endif

#if DUPLICATE // RegisterLoyaltyCardId is built from Master.ScoLaneOperations.cs
        public void RegisterLoyaltyCardId(string idCard, int buttonId)
        {
            RemoveLoyaltyCardValidatorCoupons();
            receiptsMaster.LoyaltyCustomerIdentifier = idCard;
            ActivateLoyalty(receiptsMaster.LoyaltyCustomerIdentifier);

            // override the color
            buttonLoyalty.Ptr = buttonId;
        }
#endif

#if DUPLICATE // SetBottomRightTags is built from Master.ScoLaneOperations.cs
        public void SetBottomRightTags(IReceiptFiscalStringHelper receiptStringHelper, string tagString)
        {
            if(receiptStringHelper is ReceiptFiscalParameterPibManual)
            {
                this.flagCashAccount.SetFlagCashAccount(this, receiptStringHelper);
            }
            else
            {
                this.flagCashAccount.SetFlagCashAccount(this, this.host, receiptStringHelper);
            }

           this.buttonsController.GetButton(AdditionalButtonType.CashAccount).Pushed = !(this.flagCashAccount.FlagCashAccount == FlagCashAccountType.None);


            shortcutsMaster.SetBottomRightTag(new SetBottomRightTagHelper(this.flagCashAccount, tagString));
        }
#endif

#if DUPLICATE // ResetBottomRightTags is built from Master.ScoLaneOperations.cs
        public void ResetBottomRightTags()
        {
            this.flagCashAccount.ResetFlagCashAccount();
            shortcutsMaster.ResetBottomRightTag();
        }
#endif

#if DUPLICATE // loyaltySCO_1 is built from Master.ScoLaneOperations.cs
        public void loyaltySCO_1()
        {

            this.DeactivateLoyalty();
            buttonLoyalty.Ptr = loyaltyButtonChoiceModifier.ButtonPtr;
        }
#endif

#if DUPLICATE // loyaltySCO_2 is built from Master.ScoLaneOperations.cs
        public void loyaltySCO_2(string idCard)
        {
            receiptsMaster.LoyaltyCustomerIdentifier = idCard;
            ActivateLoyalty(this.loyaltyCardValidator.CardNumber);

            // override the color
            buttonLoyalty.Ptr = 427;
        }
#endif

#if DUPLICATE // loyaltySCO is built from Master.ScoLaneOperations.cs
        public string loyaltySCO(IScanInputOnPromptSpecial idCard)
        {
            string greska = string.Empty;
            if (receiptModifiersManager.IsActive)
            {
                loyaltySCO_1();
            }

            if (host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.SuperCard || host.User.Point.Sector.LoyaltyCard == LoyaltyCardType.GarraNor)
            {
                greska = getCleanStringNonDiacritics(loyaltyCardValidator.IdentifyReceiptRecover(idCard));
            }
            else
            {
                greska = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 1);
                if (greska.Length == 0)
                {
                    greska = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 2);
                }
                if (greska.Length == 0)
                {
                    greska = host.CheckLoyaltyCardNumberSCO(idCard.Buffer, 3);
                }
            }

            if (greska.Length == 0 || greska.StartsWith("*"))
            {
                loyaltySCO_2(idCard.Buffer);
            }


            return greska;
        }
#endif

        #endregion
    }
}
