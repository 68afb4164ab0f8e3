/*
 * Drives a self-scan checkout against the back office: each operation calls one stored procedure
 * on the "J4Shop_SUC" connection through Sql.KreirajDatasetErrorInfoPodaci and shows any returned
 * error in a message box. A call counts as a success only if it returned no error and
 * Configuration.BackOfficeExists is true. BeginSelfScan loads the session header for a card number
 * into SelfScanHeader and its scanned items into SelfScanItemsCollection, keyed by item Pk_Id.
 * RescanSelfScan may move the header to a new pk_id, and RefreshItemsNewPkId rebuilds the item
 * collection for a header id. The collection matches its items against receipt lines and builds
 * comma-separated key or barcode lists, and the outcome is sent with the header's pk_id by
 * InsertSelfScanTransactionOut or CancelSelfScanTransactionHeader.
 */
using Albeno.Fiscal.Common;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.UI.Graphics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    public class SelfScan
    {
        public static string Obrada = "OBRADA";
        public static string Novo = "NOVO";
        public static string Zavrsena = "ZAVRŠENA";
        public static string Storno = "STORNO";
        public static string OtkazanaPos = "OTKAZANO POS";
        public static string OtkazanaInt = "OTKAZANO INT";
        public static string OtkazanaFors = "OTKAZANO FORS";

        /// <summary>
        /// Reduces a scale barcode to its item code: a scalesRegular match takes the five
        /// characters from index 2, a scalesRegularSpecial match the seven from index 0, and int
        /// parsing drops leading zeros, so "2100123004560" under scalesRegular becomes "123". A
        /// barcode matching neither pattern is returned as is, so plain barcodes compare directly.
        /// </summary>
        public static string GetBarcodeParsed(string _barcode, string scalesRegular, string scalesRegularSpecial)
        {
            string barcode = _barcode;
            if (System.Text.RegularExpressions.Regex.IsMatch(barcode, scalesRegular))
                barcode = int.Parse(barcode.Substring(2, 5)).ToString();
            else if (System.Text.RegularExpressions.Regex.IsMatch(barcode, scalesRegularSpecial))
                barcode = int.Parse(barcode.Substring(0, 7)).ToString();

            return barcode;
        }

        /// <summary>
        /// Splits the barcode like GetBarcodeParsed and also reads the five characters from index 7
        /// as a raw integer amount; _amount is returned unchanged only when neither pattern
        /// matches.
        /// </summary>
        internal static decimal GetBarcodeValueParsedValidated(string _barcode, decimal _amount, string scalesRegular, string scalesRegularSpecial, ReceiptRecord record, Albeno.Pos.Hosts.Host _host, 
            Albeno.Pos.Configuration.QuantityWeightBarcodeType _quantityWeightBarcodeType, decimal promptMasterCount)
        {
            string barcode = _barcode;
            decimal amount = _amount;
            bool parsed = false;

            if (Regex.IsMatch(barcode, scalesRegular))
            {
                int iBarcode = int.Parse(barcode.Substring(2, 5));
                int iAmount = int.Parse(barcode.Substring(7, 5));

                barcode = iBarcode.ToString();
                amount = iAmount;
                parsed = true;
            }
            else if (Regex.IsMatch(barcode, scalesRegularSpecial))
            {
                int iBarcode = int.Parse(barcode.Substring(0, 7));
                int iAmount = int.Parse(barcode.Substring(7, 5));

                barcode = iBarcode.ToString();
                amount = iAmount;
                parsed = true;
            }

            // Scaling happens only when a pattern matched, the parsed code equals record.Barcode
            // and bit 2 of record.Flags is set; otherwise the raw integer is returned, e.g. 01250
            // stays 1250.
            if (parsed && record.Barcode == barcode && ((record.Flags & 2L) == 2L))
            {
                // With bit 4 the amount is read as thousandths (1250 gives 1.25), and a zero
                // becomes record.Count times promptMasterCount, rounded to three decimals away
                // from zero. Without bit 4, and unless the type is Quantity, it is divided by
                // price times 10 to the power of the scales digit count, so 1500 with price 3 and
                // 2 digits gives 5.
                if ((record.Flags & 4L) == 4L)
                    amount = amount == 0 ? Decimal.Round(record.Count * promptMasterCount, 3, MidpointRounding.AwayFromZero) : amount / 1000;
                else if (_quantityWeightBarcodeType != QuantityWeightBarcodeType.Quantity)
                    amount = amount / (record.Price * (decimal)Math.Pow(10, _host.Scales.Digits));
            }

            return amount;
        }

        public SelfScan()
        { }

        /// <summary>
        /// On success, row 0 of the first table becomes the header and each row of the second table
        /// is added as an item with pair -1 and a known status. Items go into the caller's existing
        /// collection, not a new one, and a duplicate Pk_Id is skipped by AddItem. Any exception,
        /// such as an empty first table, returns false.
        /// </summary>
        internal static bool BeginSelfScan(IWin32Window owner, ref SelfScanHeader ssHeader, ref SelfScanItemsCollection selfScanItemCollection, string cardNo)
        {
            try
            {
                bool b;
                do
                {
                    b = false;

                    #region STORED PROCEDURE - 01 (generate header for self scan and check for open session for any POS terminal)

                    string query1 = "sp_GetSelfScanTransactionItems";
                    object[,] param1 = new object[1, 2] {
                    { "@broj_SK", cardNo}
                    };

                    using (DataSetErrorInfo setInfo1 = Sql.KreirajDatasetErrorInfoPodaci(query1, param1, false, "J4Shop_SUC"))
                    {
                        if (setInfo1.ErrorMessage.Length == 0)
                        {
                            if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
                            {
                                MessageAlert.Show(owner, "Back-office server nije dostupan", Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
                                return false;
                            }

                            ssHeader = new SelfScanHeader(setInfo1.Tables[0].Rows[0]);

                            foreach (DataRow dr in setInfo1.Tables[1].Rows)
                                selfScanItemCollection.AddItem(long.Parse(dr["Pk_Id"].ToString()), dr["Barcode"].ToString(), -1, false);

                            return true;
                        }
                        else
                        {
                            // A Dialog-type error asks the user: confirming sets b, and continue
                            // jumps to the while test, repeating the same procedure call;
                            // declining returns false.
                            if (setInfo1.ErrorState == ErrorState.Dialog)
                            {
                                if (Permit.Show(owner, setInfo1.ErrorMessage, ""))
                                {
                                    b = true;
                                    continue;
                                }
                                else
                                    return false;
                            }
                            else
                            {
                                MessageAlert.Show(owner, setInfo1.ErrorMessage, Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow, Fonts.Bold8);
                                return false;
                            }
                        }
                    }
                    #endregion
                } while (b == true);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires RightsUser(4, Strings.List[236]) on the owner to be positive; the owner must be
        /// a Master, since any other window fails the cast and the catch returns false. The header
        /// is then cancelled with status 6 and transaction status Novo.
        /// </summary>
        public static bool CancelSelfScanTransactionHeader(IWin32Window owner, int posNo, long receiptNo, SelfScanHeader ssHeader)
        {
            try
            {
                if (((Master)owner).RightsUser(4, Strings.List[236]) <= 0) return false;

                #region STORED PROCEDURE (write receipt on remote main POS server)

                string query = "sp_CancelSelfScanTransactionHeader";
                object[,] param = new object[7, 2] {
                    { "@Broj_Kase_POS", posNo},
                    { "@Broj_Racuna_BOS", receiptNo},
                    { "@ID_kupca_SE", ssHeader.Id_kupca_SE},
                    { "@SB_Terminala", ssHeader.Sb_terminala},
                    { "@Status_POS_racuna", 6},
                    { "@Status_TRAN", Novo},
                    { "@Pk_Id_ScanIn_Zaglavlje", ssHeader.Pk_id}
                };

                using (DataSetErrorInfo setInfo = Sql.KreirajDatasetErrorInfoPodaci(query, param, false, "J4Shop_SUC"))
                {
                    if (setInfo.ErrorMessage.Length == 0)
                    {
                        if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
                        {
                            MessageAlert.Show(owner, "Back-office server nije dostupan", Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        MessageAlert.Show(owner, setInfo.ErrorMessage, Colors.Black, SystemColors.Control, Colors.GrayLight, Colors.Yellow, Fonts.Bold8);
                        return false;
                    }
                }

                #endregion
            }
            catch { return false; }
        }

        /// <summary>
        /// Shows a three-choice Permit dialog: Cancel returns Cancel, and every other choice leads
        /// to the same sp_RescanSelfScan call with the transaction id, Ver and Novo. A procedure
        /// error replaces the dialog text with the error message and shows the dialog again, so the
        /// loop runs until success or Cancel.
        /// </summary>
        public static PartialRescanOptions RescanSelfScan(IWin32Window owner, ref SelfScanHeader ssHeader)
        {
            bool value = false;
            string error = "Molimo izaberite jednu od ponudjenih opcija...";

            try
            {
                bool b;
                do
                {
                    b = false;

                    Permit permit = new Permit(error, string.Empty, true);
                    permit.CustomButtonText(632, 685);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.ShowDialog(owner);
                    ThreeStateResultType permitResultType = permit.Result;

                    if (permitResultType == ThreeStateResultType.Cancel)
                        return PartialRescanOptions.Cancel;

                    #region STORED PROCEDURE - rescan 

                    string query = "sp_RescanSelfScan";
                    object[,] param = new object[3, 2] {
                            { "@ID_transakcije_SE", ssHeader.Id_transakcije_SE},
                            { "@Ver", ssHeader.Ver },
                            { "@Status_TRAN", Novo }
                        };

                    using (DataSetErrorInfo setInfo = Sql.KreirajDatasetErrorInfoPodaci(query, param, false, "J4Shop_SUC"))
                    {
                        if (setInfo.ErrorMessage.Length == 0)
                        {
                            if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
                            {
                                MessageAlert.Show(owner, "Back-office server nije dostupan", Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
                                return PartialRescanOptions.Cancel;
                            }
                            // A rescan column equal to 1 yields RescanTrue and any other integer
                            // RescanFalse; a non-numeric value throws, and the catch returns
                            // Cancel.
                            string s = setInfo.Tables[0].Rows[0]["rescan"].ToString();
                            value = int.Parse(s) == 1;

                            // A different pk_id is written into the header object itself, which
                            // the caller shares because SelfScanHeader is a class.
                            long newHeaderPkId = long.Parse(setInfo.Tables[0].Rows[0]["pk_id"].ToString());
                            if (newHeaderPkId != ssHeader.Pk_id)
                            {
                                ssHeader.SetHeaderPkIdRefreshed(long.Parse(setInfo.Tables[0].Rows[0]["pk_id"].ToString()));
                            }
                        }
                        else
                        {
                            error = setInfo.ErrorMessage;
                            b = true;
                        }
                    }

                    #endregion

                } while (b == true);
            }
            catch { return PartialRescanOptions.Cancel; }

            if (!value)
                return PartialRescanOptions.RescanFalse;
            else
                return PartialRescanOptions.RescanTrue;
        }

        /// <summary>
        /// Rebuilds the item collection from the second table that
        /// sp_RefreshSelfScanTransactionItems returns for HeaderId. On a procedure error or a
        /// missing back office the old collection stays, and with no try block any exception
        /// reaches the caller.
        /// </summary>
        internal static void RefreshItemsNewPkId(IWin32Window owner, long HeaderId, ref SelfScanItemsCollection selfScanItemsCollection)
        {
            #region STORED PROCEDURE -refresh pk id - check for open session for any POS terminal)

            string query1 = "sp_RefreshSelfScanTransactionItems";
            object[,] param1 = new object[1, 2] {
                    { "@pk_id", HeaderId}
                };

            using (DataSetErrorInfo setInfo1 = Sql.KreirajDatasetErrorInfoPodaci(query1, param1, false, "J4Shop_SUC"))
            {
                if (setInfo1.ErrorMessage.Length == 0)
                {
                    if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
                    {
                        MessageAlert.Show(owner, "Back-office server nije dostupan", Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
                        return;
                    }

                    // A new instance, rather than adding to the old one, drops every earlier
                    // entry, along with its pair index and receipt mark.
                    selfScanItemsCollection = new SelfScanItemsCollection();
                    foreach (DataRow dr in setInfo1.Tables[1].Rows)
                        selfScanItemsCollection.AddItem(long.Parse(dr["Pk_Id"].ToString()), dr["Barcode"].ToString(), -1, false);
                }
                else
                    MessageAlert.Show(owner, setInfo1.ErrorMessage, Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
            }

            #endregion
        }

        public static bool InsertSelfScanTransactionOut(IWin32Window owner, int posNo, long receiptNo, SelfScanHeader ssHeader, string selfScanItems, bool rescan, string procedura)
        {
            #region STORED PROCEDURE - FORS

            string query = procedura;
            object[,] param = new object[5, 2] {
                        { "@Broj_Kase_POS", posNo},
                        { "@Broj_Racuna_BOS", receiptNo},
                        { "@Rescan", rescan},
                        { "@StavkeParams", selfScanItems},
                        { "@Pk_Id_ScanIn_Zaglavlje", ssHeader.Pk_id}
                    };

            using (DataSetErrorInfo setInfo = Sql.KreirajDatasetErrorInfoPodaci(query, param, false, "J4Shop_SUC"))
            {
                if (setInfo.ErrorMessage.Length == 0)
                {
                    if (!Albeno.Pos.SCO.Configuration.BackOfficeExists)
                    {
                        MessageAlert.Show(owner, "Back-office server nije dostupan", Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);
                        return false;
                    }
                    return true;
                }
                else
                    MessageAlert.Show(owner, setInfo.ErrorMessage, Colors.Black, Colors.GrayDark, Colors.GrayLight, Colors.Yellow);

                return false;
            }

            #endregion
        }
    }

    /// <summary>
    /// Holds one header row; only pk_id, rescan and the full-rescan flag change after construction,
    /// through SetHeaderPkIdRefreshed, the Rescan setter and SetHeaderIsFullRescan.
    /// </summary>
    public class SelfScanHeader
    {
        private long pk_id;
        private readonly string sb_terminala;
        private readonly int id_kupca_SE;
        private readonly long id_transakcije_SE;
        private readonly string broj_sk;
        private readonly DateTime datum_pocetka_se;
        private readonly DateTime datum_kraja_se;
        private bool rescan;
        private readonly int broj_stavki_ukupno;
        private readonly int broj_stavki_se;
        private readonly int broj_stavki_nepoznato;
        private readonly int ver;
        private readonly string status_tran;
        private readonly int status;
        private readonly DateTime d_ins;
        private readonly DateTime d_upd;
        private readonly string error;
        private bool isfullscan;

        /// <summary>
        /// Columns are read in order with direct casts, so a missing column, DBNull or another type
        /// stops at that column: earlier fields keep their values, later ones stay at defaults, and
        /// the message goes to Errors. A null row leaves every field at its default and Errors
        /// null.
        /// </summary>
        public SelfScanHeader(DataRow dr)
        {
            if (dr != null)
            {
                try
                {
                    this.pk_id = (long)dr["pk_id"];
                    this.sb_terminala = dr["sb_terminala"].ToString();
                    this.id_kupca_SE = (int)dr["id_kupca_SE"];
                    this.id_transakcije_SE = (long)dr["id_transakcije_SE"];
                    this.broj_sk = (string)dr["broj_sk"];
                    this.datum_pocetka_se = (DateTime)dr["datum_pocetka_se"];
                    this.datum_kraja_se = (DateTime)dr["datum_kraja_se"];
                    this.rescan = (bool)dr["rescan"];
                    this.broj_stavki_ukupno = (int)dr["broj_stavki_ukupno"];
                    this.broj_stavki_se = (int)dr["broj_stavki_se"];
                    this.broj_stavki_nepoznato = (int)dr["broj_stavki_nepoznato"];
                    this.ver = (int)dr["ver"];
                    this.status_tran = dr["status_tran"].ToString();
                    this.status = (int)dr["status"];
                    this.d_ins = (DateTime)dr["d_ins"];
                    this.d_upd = (DateTime)dr["d_upd"];
                    this.isfullscan = false;
                }
                catch (Exception ex)
                {
                    Logger.Log.Warn("Setting SelfScanHeader objects failed.");
                    this.error = ex.Message;
                }
            }
        }

        public void SetHeaderIsFullRescan(bool fullRescan)
        {
            isfullscan = fullRescan;
        }

        public void SetHeaderPkIdRefreshed(long newId)
        {
            this.pk_id = newId;
        }

        public long Pk_id
        {
            get { return pk_id; }
        }

        public string Sb_terminala
        {
            get { return sb_terminala; }
        }

        public int Id_kupca_SE
        {
            get { return id_kupca_SE; }
        }

        public long Id_transakcije_SE
        {
            get { return id_transakcije_SE; }
        }

        public string Broj_sk
        {
            get { return broj_sk; }
        }

        public DateTime Datum_pocetka_se
        {
            get { return datum_pocetka_se; }
        }

        public DateTime Datum_kraja_se
        {
            get { return datum_kraja_se; }
        }

        public bool Rescan
        {
            get { return rescan; }
            set { rescan = value; }
        }

        public bool IsFullRescan
        {
            get { return isfullscan; }
        }

        public int Broj_stavki_ukupno
        {
            get { return broj_stavki_ukupno; }
        }

        public int Broj_stavki_se
        {
            get { return broj_stavki_se; }
        }

        public int Broj_stavki_nepoznato
        {
            get { return broj_stavki_nepoznato; }
        }

        public int Ver
        {
            get { return ver; }
        }

        public string Status_tran
        {
            get { return status_tran; }
        }

        public int Status
        {
            get { return status; }
        }

        public DateTime D_ins
        {
            get { return d_ins; }
        }

        public DateTime D_upd
        {
            get { return d_upd; }
        }

        public string Errors
        {
            get { return error; }
        }
    }

    /// <summary>
    /// Maps item Pk_Id to barcode, pair index, unknown flag and receipt mark; IndexListReceipt is
    /// -1 for unmarked entries, and GetKeyParameter_ON_TEST marks matched ones with 1.
    /// </summary>
    class SelfScanItemsCollection : Dictionary<long, ValuesBarcodePair>
    {
        /// <summary>
        /// Changing the pair clears the receipt mark to -1. The value is written back under its
        /// key, so the stored entry matches the edited one whether ValuesBarcodePair is a struct or
        /// a class. A missing key is ignored.
        /// </summary>
        public void modifyItemValue(long key, int newPair)
        {
            try
            {
                ValuesBarcodePair vbp = this[key];
                vbp.PairIndex = newPair;
                vbp.IndexListReceipt = -1;
                this[key] = vbp;
            }
            catch { }
        }

        /// <summary>
        /// Like modifyItemValue, this clears the receipt mark; an unknown key is ignored.
        /// </summary>
        public void modifyItemStatus(long key, bool unknown)
        {
            try
            {
                ValuesBarcodePair vbp = this[key];
                vbp.Unknown = unknown;
                vbp.IndexListReceipt = -1;
                this[key] = vbp;
            }
            catch { }
        }

        /// <summary>
        /// Sets only the receipt mark and leaves the pair and the unknown flag as they are.
        /// </summary>
        public void modifyListReceipt(long key, int indexListReceipt)
        {
            try
            {
                ValuesBarcodePair vbp = this[key];
                vbp.IndexListReceipt = indexListReceipt;
                this[key] = vbp;
            }
            catch { }
        }

        /// <summary>
        /// New entries start unmarked; adding an existing pkid makes Add throw, the catch swallows
        /// it, and the first entry is kept.
        /// </summary>
        public void AddItem(long pkid, string barcode, int pair, bool unknown)
        {
            try
            {
                ValuesBarcodePair vbp = new ValuesBarcodePair();
                vbp.Barcode = barcode;
                vbp.PairIndex = pair;
                vbp.Unknown = unknown;
                vbp.IndexListReceipt = -1;
                base.Add(pkid, vbp);
            }
            catch { }
        }

        /// <summary>
        /// With removeAll, every entry whose stored barcode equals barcode exactly is removed,
        /// through a ToList snapshot so the dictionary is not changed while it is being enumerated.
        /// Otherwise only the first entry whose parsed barcode equals barcode and whose pair
        /// matches is removed; if none does, First throws and nothing is removed.
        /// </summary>
        public void RemoveItemByValue(string barcode, int pair, bool removeAll, string scalesRegular, string scalesRegularSpecial)
        {
            try
            {
                if (removeAll)
                {
                    foreach (KeyValuePair<long, ValuesBarcodePair> kvp in this.Where(kvp => kvp.Value.Barcode == barcode).ToList())
                    {
                        Remove(kvp.Key);
                    }
                    return;
                }

                KeyValuePair<long, ValuesBarcodePair> foundKeyValuePair = this.First(kvp => SelfScan.GetBarcodeParsed(kvp.Value.Barcode, scalesRegular, scalesRegularSpecial) == barcode && kvp.Value.PairIndex == pair);
                Remove(foundKeyValuePair.Key);
            }
            catch { }
        }

        /// <summary>
        /// Without fullScan this lists every key, or only entries not flagged unknown when
        /// onlyValidItems is set. With fullScan it lists only entries matched to receipt lines. An
        /// exception returns whatever text was built so far, usually empty.
        /// </summary>
        public string GetKeyParameter_ON_TEST(bool onlyValidItems, Receipt.RecordCollection records, bool fullScan, string scalesRegular, string scalesRegularSpecial, 
            Albeno.Pos.Hosts.Host _host, Albeno.Pos.Configuration.QuantityWeightBarcodeType _quantityWeightBarcodeType, ReceiptItemCollection receiptItemCollection)
        {
            string s = string.Empty;
            char[] charsToTrim = { ',', ' ' };

            try
            {
                if (fullScan)
                {
                    // Enumerating a copy lets modifyListReceipt write into this dictionary during
                    // the loop.
                    Dictionary<long, ValuesBarcodePair> copyDictionary = new Dictionary<long, ValuesBarcodePair>(this); //copy this dictionary

                    foreach (ReceiptItem ri in receiptItemCollection) //through all items on transaction
                    {
                        // Only receipt items whose DateUser year is 2000 or earlier take part in
                        // matching.
                        if (ri.DateUser.Year <= 2000)
                        {                            
                            var receiptBarcode = ri.Record.Barcode;
                            var receiptItemCount = ri.Record.Count;

                            foreach (KeyValuePair<long, ValuesBarcodePair> kvp in copyDictionary)
                            {
                                string parsedBarcode = SelfScan.GetBarcodeParsed(kvp.Value.Barcode, scalesRegular, scalesRegularSpecial);
                                if (receiptBarcode == parsedBarcode)                                  
                                {
                                    var scanItemCount = SelfScan.GetBarcodeValueParsedValidated(kvp.Value.Barcode, 0, scalesRegular, scalesRegularSpecial, ri.Record, _host, _quantityWeightBarcodeType, 1);
                                    // A barcode with no embedded amount counts as one piece.
                                    scanItemCount = scanItemCount == 0 ? 1 : scanItemCount;

                                    // The entry must fit the line's remaining count and be
                                    // unmarked in the copy. For a line of 3 and four plain scans,
                                    // the count drops from 3 to 2, 1 and 0, so the fourth scan
                                    // fails 1 <= 0.
                                    if ((scanItemCount <= receiptItemCount) && kvp.Value.IndexListReceipt < 0)
                                    {
                                        // For a non-accumulating line, the scan must equal the
                                        // line's Count plus, when ri.Pair is above -1, the Count
                                        // of the paired receipt item; otherwise the entry is
                                        // skipped.
                                        if (!ri.Accumulate)
                                        {
                                            var count = ri.Count;
                                            int pairIndexReceipt = ri.Pair;
                                            decimal pairReceiptItemCount = 0;

                                            //add the count of the paired item on receipt
                                            if (pairIndexReceipt > -1)
                                            {
                                                ReceiptItem riPair = receiptItemCollection[pairIndexReceipt];
                                                pairReceiptItemCount = riPair.Count;
                                            }

                                            if (count + pairReceiptItemCount != scanItemCount)
                                                continue;
                                        }

                                        modifyListReceipt(kvp.Key, 1);
                                        receiptItemCount -= scanItemCount;
                                    }
                                }
                            }
                        }
                    }                    
                    // Marked entries carry IndexListReceipt 1, so this keeps exactly the matched
                    // keys.
                    s = string.Join(",", this.Where(x => x.Value.IndexListReceipt > 0).Select(x => string.Format("{0}", x.Key)).ToArray()); //get pkids that are marked index above zero
                }
                else
                {
                    if (this.Count > 0)                    
                    {
                        if (onlyValidItems)
                            s = string.Join(",", this.Where(x => !x.Value.Unknown).Select(x => string.Format("{0}", x.Key)).ToArray());
                        else
                            s = string.Join(",", this.Select(x => string.Format("{0}", x.Key)).ToArray());
                    }
                        
                    s = s.TrimEnd(charsToTrim);
                }
            }
            catch { }
            return s;            
        }

        /// <summary>
        /// Unlike GetKeyParameter_ON_TEST, this joins the stored raw barcodes rather than the keys,
        /// so a barcode held under several keys appears once per key.
        /// </summary>
        public string GetKeyParameter_FULLSCAN()
        {
            string s = string.Empty;

            try
            {
                char[] charsToTrim = { ',', ' ' };
                if (this.Count > 0)
                    s = string.Join(",", this.Select(x => string.Format("{0}", x.Value.Barcode)).ToArray());
                s = s.TrimEnd(charsToTrim);
            }
            catch { }
            return s;
        }
    }
}
