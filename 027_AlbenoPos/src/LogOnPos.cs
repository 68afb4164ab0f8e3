/*
 * Records point-of-sale events such as loyalty scans, item entries, user actions, non-fiscal slip
 * summaries and receipt-end totals. Each event is passed to host.LogPosTimeline with a log type, a
 * text, the event kind's name, a receipt number, the current time, the raw input, an optional
 * count and a group. The receipt number is read from host.User.Point.Receipt. For some event kinds
 * ActionLogInput moves it back by one; for others it sets it to 0 and swaps the input for the text
 * given at construction. The collection methods only build a summary text and count and then hand
 * them to ActionLogInput. An Errors result from the host never throws; it is written to the info
 * log, and only when info logging is enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Albeno.Pos
{
    class LogOnPos : ILogOnPos
    {
        /// <summary>
        /// Empty unless the two-argument constructor set it; ActionLogInput uses it in place of the
        /// caller's input for every kind where NoReceiptNumber is true.
        /// </summary>
        readonly string inputGenerate;
        private Hosts.Host host;

        /// <summary>
        /// The enum values are cast to short once here because LogPosTimeline takes the log type as
        /// a short.
        /// </summary>
        private short loyaltyScanLogType = (short)LogOnPosType.LoyaltyScan;
        private short itemInputLogType = (short)LogOnPosType.ItemInput;

        internal LogOnPos(Hosts.Host host)
        {
            inputGenerate = string.Empty;
            this.host = host;
        }

        /// <summary>
        /// Chains to the host-only constructor, which first sets inputGenerate to empty; the
        /// assignment below then overwrites it, which a readonly field allows inside a constructor.
        /// </summary>
        internal LogOnPos(string inputGenerate, Hosts.Host host)
            :this(host)
        {
            this.inputGenerate = inputGenerate;
        }


        /// <summary>
        /// Logs against the current receipt number without any adjustment, with an empty text, the
        /// scanned item count as the count and group -1.
        /// </summary>
        public void LoyaltyScan(int itemsCount, string input)
        {
            Errors errors =
                host.LogPosTimeline(loyaltyScanLogType,
                                    string.Empty,
                                    ILogOnPosType.MLP_LOYALTY_INPUT.ToString(),
                                    host.User.Point.Receipt.ToString(),
                                    DateTime.Now,
                                    input,
                                    itemsCount,
                                    -1);
            // An error from the host is dropped silently when info logging is off, so a failed log
            // entry never interrupts the sale.
            if (errors != null)
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("[LogOnPos ERROR] [LoyaltyScan]: {0}",
                                          errors.Message);
        }

        /// <summary>
        /// Builds the text and group from the entry type. Example: type 1, input "123", empty
        /// error, non-null shortcut gives text "fk_Artikal = 123" and group 1, because the shortcut
        /// check runs after type 1 sets 2; the log type stays the ItemInput value.
        /// </summary>
        public void ItemInput(short type,
                              decimal count,
                              string input,
                              string error,
                              LogOnPosShortCutInput logShortCutInput)
        {
            string store = string.Empty;
            short group = -1;
            // error must not be null, since Length is read on it; an empty string means no error.
            if (error.Length > 0)
            {
                store += "ERROR:" + error + ";";
            }
            // Only types 3 and 1 add a labelled input to the text; any other type leaves only the
            // error part, or an empty text.
            if (type == 3)
            {
                store += "fk_ArtikalEan = " + input;
            }
            if (type == 1)
            {
                store += "fk_Artikal = " + input;
                group = 2;
            }
            // Only whether a shortcut was passed matters here; none of its properties are read,
            // and it overrides the group set for type 1.
            if (logShortCutInput != null)
            {
                group = 1;
            }

            short group_type = itemInputLogType;

            // Types 21 and 22 are logged as their own log type instead of the ItemInput type.
            if (type == 21 ||
                type == 22)
            {
                group_type = type;
            }

            // Checked last, so an error forces log type 200 whatever the entry type was.
            if (error.Length > 0)
            {
                group_type = 200;
            }


            Errors errors =
                host.LogPosTimeline(group_type,
                                    store,
                                    ILogOnPosType.MLP_ITEM_INPUT.ToString(),
                                    host.User.Point.Receipt.ToString(),
                                    DateTime.Now,
                                    input,
                                    count,
                                    group);
            if (errors != null)
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("[LogOnPos ERROR] [ItemInput]: {0}",
                                          errors.Message);

        }

        /// <summary>
        /// Unlike ActionLogInput, this always uses the current receipt number and the caller's
        /// input unchanged, whatever the event kind.
        /// </summary>
        public void ItemInput(string name, short type, decimal count, string input, ILogOnPosType logOnPosType)
        {
            Errors errors =
                host.LogPosTimeline(type,
                                    name,
                                    logOnPosType.ToString(),
                                    host.User.Point.Receipt.ToString(),
                                    DateTime.Now,
                                    input,
                                    count,
                                    -1);
            if (errors != null)
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("[LogOnPos ERROR] [ItemInput]: {0}",
                                          errors.Message);

        }

        /// <summary>
        /// Forwards with an empty input to the overload that passes a null count.
        /// </summary>
        public void ActionLog(string name, short type, ILogOnPosType logOnPosType)
        {
            ActionLogInput(name, type, logOnPosType, string.Empty);  
        }

        public void ActionLogInput(string name, short type, ILogOnPosType logOnPosType, string input)
        {
            // The two checks below test disjoint sets of kinds, so at most one applies. Example:
            // receipt 57 with MLP_RECEIPT_END is logged as "56"; any kind from the UBP list is
            // logged as "0" with inputGenerate as input.
            long receipt = host.User.Point.Receipt;
            if (ReceiptNumberMinus(logOnPosType))
                receipt--;
            if (NoReceiptNumber(logOnPosType))
            {
                receipt = 0;
                input = this.inputGenerate;
            }
            string store = name;
            Errors errors =
                 host.LogPosTimeline(
                    type,
                    store,
                    logOnPosType.ToString(),
                    receipt.ToString(),
                    DateTime.Now,
                    input,
                    null,
                    -1);
            if (errors != null)
                if (Logger.Log.IsInfoEnabled)
                    Logger.Log.InfoFormat("[LogOnPos ERROR] [ActionLog]: {0}",
                                          errors.Message);
        }

        /// <summary>
        /// Same steps as the four-argument overload, except that the count is passed on; a change
        /// to the receipt rules must be made in both.
        /// </summary>
        public void ActionLogInput(string name, short type, ILogOnPosType logOnPosType, string input, decimal count)
        {
            {
                long receipt = host.User.Point.Receipt;
                if (ReceiptNumberMinus(logOnPosType))
                    receipt--;
                if (NoReceiptNumber(logOnPosType))
                {
                    receipt = 0;
                    input = this.inputGenerate;
                }
                string store = name;
                Errors errors =
                     host.LogPosTimeline(
                        type,
                        store,
                        logOnPosType.ToString(),
                        receipt.ToString(),
                        DateTime.Now,
                        input,
                        count,
                        -1);
                if (errors != null)
                    if (Logger.Log.IsInfoEnabled)
                        Logger.Log.InfoFormat("[LogOnPos ERROR] [ActionLog]: {0}",
                                              errors.Message);
            }
        }



        /// <summary>
        /// Makes two passes: the first counts the non-empty documents to get a total, and the
        /// second logs each non-empty one with its position, that total and its row count. Example:
        /// documents of 3, 0 and 5 rows give two entries, "[1/2]...[3]" and "[2/2]...[5]"; empty
        /// documents are skipped, and an empty list logs nothing.
        /// </summary>
        public void ActionLogStringCollection(IList<System.Collections.Specialized.StringCollection> documents, short type, ILogOnPosType logOnPosType)
        {
            {
                int count_doc_final = 0;
                foreach (StringCollection document in documents)
                {
                    if (document.Count > 0)
                    {
                        count_doc_final++;
                    }
                }
          
                {
                    int count_doc = 0;
                    int count_doc_rows = 0;
                    foreach (StringCollection document in documents)
                    {
                        if (document.Count > 0)
                        {
                            count_doc++;
                            count_doc_rows = document.Count;
                            ActionLogInput("[INFO]  [NEFISKALNI SLIPOVI...koji/koliko]: [" + count_doc + "/" + count_doc_final + "].....[BROJ REDOVA][" + count_doc_rows + "]",
                                           (short)LogOnPosType.Document,
                                           logOnPosType,
                                           string.Empty,
                                           (decimal)count_doc_rows);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes exactly one Document entry holding the collection's row count, even when that
        /// count is zero.
        /// </summary>
        public void ActionLogStringCollection(StringCollection documents, short type, ILogOnPosType logOnPosType)
        {
            {
                int count_doc  = documents.Count;

               {
                            ActionLogInput("[INFO]  [NEFISKALNI SLIPOVI]: [BROJ REDOVA][" + count_doc + "]",
                                           (short)LogOnPosType.Document,
                                           logOnPosType,
                                           string.Empty,
                                           (decimal)count_doc);
                    }          
            }
        }
        
        /// <summary>
        /// Sorts items by the year of DateUser: a year after 2000 is counted in minus, shown as the
        /// third figure, and any other year in plus. Example: four items, one with a 2023 date,
        /// give "[4/3/1]" and count 4. The entry always uses MLP_RECEIPT_END, so ActionLogInput
        /// records it against the receipt number minus one.
        /// </summary>
        public void ActionLogReceiptItemCollection(ReceiptItemCollection collection, short type, ILogOnPosType logOnPosType, Errors error)
        {
            {
   
                int plus = 0;
                int minus = 0;
                int sum = 0;
                foreach (ReceiptItem item in collection)
                {
                   DateTime dt = item.DateUser;
                   if (dt.Year > 2000)
                   {
                       minus++;
                   }
                   else
                   {
                       plus++;
                   }
                }

                sum = plus + minus;
           
                // The error message, when there is one, is joined straight after "[KRAJ RACUNA]"
                // with no separator.
                ActionLogInput("[INFO] [KRAJ RACUNA]" + (error == null ? string.Empty : error.Message) + " [BROJ STAVKI] [ukupno/zivih/storno]: [" + sum + "/" + plus + "/" + minus + "]",
                               (short)LogOnPosType.ReceiptEnd,
                               ILogOnPosType.MLP_RECEIPT_END,
                               string.Empty,
                               (decimal)sum);
            }
        }


        /// <summary>
        /// Kinds in this list are logged with receipt number 0 and with inputGenerate as their
        /// input.
        /// </summary>
        private bool NoReceiptNumber(ILogOnPosType logOnPosType)
        {
            if (logOnPosType == ILogOnPosType.UBP_NONFISCAL_INFO ||
                logOnPosType == ILogOnPosType.UBP_ULAZ ||
                logOnPosType == ILogOnPosType.UBP_ECHO_START ||
                logOnPosType == ILogOnPosType.UBP_KOD_INPUT ||
                logOnPosType == ILogOnPosType.UBP_IZNOS_ZA_UPLATU ||
                logOnPosType == ILogOnPosType.UBP_IZNOS_ZA_UPLATU_IZNOS ||
                logOnPosType == ILogOnPosType.UBP_IZNOS_ZA_UPLATU_PROCENAT ||
                logOnPosType == ILogOnPosType.UBP_PROVERA_UPLATNICA_START ||
                logOnPosType == ILogOnPosType.UBP_PROVERA_UPLATNICA_STOP ||
                logOnPosType == ILogOnPosType.UBP_AUTORIZACIJA_UPLATNICA_START ||
                logOnPosType == ILogOnPosType.UBP_AUTORIZACIJA_UPLATNICA_STOP ||
                logOnPosType == ILogOnPosType.UBP_SLEDECA_UPLATNICA ||
                logOnPosType == ILogOnPosType.UBP_DUGME_NAPLATA ||
                logOnPosType == ILogOnPosType.UBP_TRANSAKCIJA_KRAJ||
                logOnPosType == ILogOnPosType.UBP_IZLAZ)
            {
                return true;
            }
            return false;
       
        }

        /// <summary>
        /// Kinds in this list are logged against the receipt number one below the current one.
        /// </summary>
        private bool ReceiptNumberMinus(ILogOnPosType logOnPosType)
        {
            if (logOnPosType == ILogOnPosType.MLP_RECEIPT_NONFISCAL_INFO ||
                logOnPosType == ILogOnPosType.MLP_SUPERCARD_NONFISCAL_INFO ||
                logOnPosType == ILogOnPosType.MLP_RECEIPT_END ||
                logOnPosType == ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FINISH ||
                logOnPosType == ILogOnPosType.MSKEN_FINISHSHOPPING ||
                logOnPosType == ILogOnPosType.MSKEN_FRAUDMANAGEMENT_FULLBASKET_CHECK)
            {
                return true;
            }
            return false;
        }
        
    }
}
