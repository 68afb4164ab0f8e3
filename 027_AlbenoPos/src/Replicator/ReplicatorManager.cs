/*
 * Sends a completed draft's discounted item lines to the replicator and queues failed sends for
 * retry. Execute resets per-call state, and ManageData walks items that persist discounts and
 * feeds AddLogItem, which filters entries into discountLogs. The entries become item lines of a
 * JSON body that is posted once, and a non-OK result is handed to the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts; 
using Newtonsoft.Json;

namespace Albeno.Pos.Replicator
{
    using SCO;

    class ReplicatorManager : IReplicatorManager
    {
        private readonly IReplicatorConfiguration replicatorConfiguration;
        private readonly Host host;
        /// <summary>
        /// Created fresh in each Execute from the draft's Ptr; AddLogItem uses it to decide which
        /// entries are allowed.
        /// </summary>
        private DraftItemDiscount draftItemDiscount;
        /// <summary>
        /// fkAkcija and acModel are set by ManageData immediately before each AddLogItem call and
        /// read back there.
        /// </summary>
        private int fkAkcija;
        private int acModel;
        /// <summary>
        /// Cleared at the start of each Execute so entries from an earlier draft are not resent.
        /// </summary>
        private IList<DraftItemDiscounts> discountLogs = new List<DraftItemDiscounts>();

        internal ReplicatorManager(Host host, IReplicatorConfiguration replicatorConfiguration)
        {
            this.host = host;
            this.replicatorConfiguration = replicatorConfiguration;
        }

        private void AddLogItem(DraftItem onItem, decimal onOriginalPrice, decimal onDiscountPercent, decimal onPrice, int onAcModel, int onDiscountId)
        {
            // The input time is DateUser when a user is set (User above zero), otherwise Date; a
            // null AdditionalData becomes empty.
            var disc = new DraftItemDiscounts
            {
                ItemID = onItem.Ptr,
                Count = onItem.Count,
                OriginalPrice = onOriginalPrice,
                DiscountPercent = onDiscountPercent,
                Price = onPrice,
                Tariff = onItem.Tariff,
                DateTimeInput = (onItem.User > 0) ? onItem.DateUser : onItem.Date,
                ACModel = onAcModel,
                DiscountID = onDiscountId,
                AdditionalData = onItem.AdditionalData ?? string.Empty
            };

            var allowInput = draftItemDiscount.AllowInput(disc);

            if (!allowInput)
                return;

            // Reads the acModel field, which callers set just before the call, so it matches
            // onAcModel. For models 59 and 60 the entry is skipped when the item's original price
            // equals its fiscal price.
            if ( (acModel == 60 || acModel == 59) &&  onItem.OriginalPrice == onItem.Fiscal.Price)
                return;

            discountLogs.Add(disc);
        }

        private void ManageData(Draft draft)
        {
            foreach (DraftItem item in draft.Items)
            {
                // Only items flagged PersistDiscount contribute; an item with its own discount log
                // sends each logged entry instead of itself.
                if (item.PersistDiscount)
                {
                    if (item.DraftItemDiscountLog != null && item.DraftItemDiscountLog.Count > 0)
                    {
                        foreach (DraftItem di in item.DraftItemDiscountLog)
                        {
                            fkAkcija = di.DiscountId;
                            // A discount with Off above zero and no OriginOff is reported as model
                            // 5; otherwise OriginOff is used. So Off 10 with OriginOff 0 gives 5,
                            // and OriginOff 3 gives 3.
                            acModel = (di.Off > 0 && di.OriginOff == 0) ? 5 : di.OriginOff;
                            AddLogItem(di, di.OriginalPrice, di.DiscountPercent, di.Fiscal.Price, acModel, fkAkcija);
                        }
                    }
                    else
                    {
                        decimal cenaCenovnik;
                        decimal procentPopusta;
                        decimal cenaProdajna;

                        // With a forced discount, prices depend on whether the nominal forced
                        // price equals the list price. If it does, the forced percent and forced
                        // price are sent; if not, the action percent and the fiscal price are
                        // sent.
                        if (item.ForcedDiscountApplied)
                        {
                            cenaCenovnik = item.ForcedReceiptParameters.CenaCenovnik;
                            procentPopusta = item.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == item.ForcedReceiptParameters.CenaCenovnik ? item.ForcedReceiptParameters.ProcenatForsiranogPopusta : item.ForcedReceiptParameters.ProcenatAkcijskogPopusta;
                            cenaProdajna = item.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == item.ForcedReceiptParameters.CenaCenovnik ? item.ForcedReceiptParameters.CenaForsirana : item.Fiscal.Price;
                        }
                        else
                        {
                            cenaCenovnik = item.OriginalPrice;
                            procentPopusta = item.DiscountPercent;
                            cenaProdajna = item.Fiscal.Price;
                        }

                        // The forced parameters' own AcModel is used only when the nominal forced
                        // price equals the list price; every other item falls back to the Off and
                        // OriginOff rule.
                        if (item.ForcedDiscountApplied && item.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == item.ForcedReceiptParameters.CenaCenovnik)
                        {
                            acModel = (item.ForcedReceiptParameters.CenaNominalnaForsiraniPopust == item.ForcedReceiptParameters.CenaCenovnik ? item.ForcedReceiptParameters.AcModel : item.OriginOff);
                        }
                        else
                        {
                            acModel = (item.Off > 0 && item.OriginOff == 0) ? 5 : item.OriginOff;
                        }
                        fkAkcija = item.DiscountId;
                        AddLogItem(item, cenaCenovnik, procentPopusta, cenaProdajna, acModel, fkAkcija);
                    }
                }
            }
        }

        public void Execute(Draft draft)
        {
            draftItemDiscount = new DraftItemDiscount(draft.Ptr);

            discountLogs.Clear();
            ManageData(draft);

            // Starts as an empty array rather than null, so the body still carries an empty item
            // list when nothing qualified; DefaultValueHandling.Ignore drops null but not an empty
            // array.
            StavkaRacuna[] stavkeRacuna = new StavkaRacuna[0];
            if (discountLogs.Count > 0)
            {
                StavkaRacuna stavkaRacuna = null;
                stavkeRacuna = new StavkaRacuna[discountLogs.Count];
                int i = 0;
                foreach (DraftItemDiscounts log in discountLogs)
                {
                    stavkaRacuna = new StavkaRacuna();
                    stavkaRacuna.fk_Artikal = log.ItemID;
                    stavkaRacuna.kolicina = (decimal)log.Count;
                    stavkaRacuna.cenaCenovnik = log.OriginalPrice;
                    stavkaRacuna.prodajnaCena = log.Price;
                    stavkaRacuna.procenatPopusta = log.DiscountPercent;
                    // A per-unit discount, rounded half away from zero to two places and not
                    // multiplied by quantity: a list price of 10.00 and a sale price of 7.345 give
                    // 2.655, sent as 2.66.
                    stavkaRacuna.iznosPopusta = Math.Round(log.OriginalPrice - log.Price, 2, MidpointRounding.AwayFromZero);
                    stavkaRacuna.tipAkcije = log.ACModel;
                    stavkaRacuna.dodatniPodatak = log.AdditionalData;
                    stavkeRacuna[i] = stavkaRacuna;
                    i = i + 1;

                    OnLogger.OnDebugLog(string.Format("ReplicatorManager preparing receipt items >> fk_Artikal = {0}; " +
                                                        "kolicina = {1}; cenaCenovnik = {2}; prodajnaCena = {3}; procenatPopusta = {4}; iznosPopusta = {5};" +
                                                        " tipAkcije = {6}; dodatniPodatak = {7};",
                                                        stavkaRacuna.fk_Artikal, stavkaRacuna.kolicina, stavkaRacuna.cenaCenovnik, stavkaRacuna.prodajnaCena,
                                                        stavkaRacuna.procenatPopusta, stavkaRacuna.iznosPopusta, stavkaRacuna.tipAkcije, stavkaRacuna.dodatniPodatak));
                }
            }

            // The card track comes from the host's card reader, the time is local time as text,
            // and the total is the draft's full item total.
            Racun racun = new Racun
            {
                authorizationKey = replicatorConfiguration.AuthorizationKey,
                zapisNaKartici = host.Carder.Card.Track.ToString(),
                datumVreme = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                krajnjiIznosRacuna = draft.Items.Total
            };

            OnLogger.OnDebugLog(string.Format("authorizationKey = {0}; zapisNaKartici = {1}; datumVreme = {2}; krajnjiIznosRacuna = {3}; guidRacuna = {4}",
                string.IsNullOrEmpty(racun.authorizationKey) ? string.Empty : "***", racun.zapisNaKartici, racun.datumVreme, racun.krajnjiIznosRacuna, draft.GuidHeaderReceipt));

            // Journal text is added only when the draft has it; a read error sends an empty
            // journal rather than aborting the send.
            if (draft.PropertyItemCollection.ContainsKey(DraftPropertyType.Journal))
            {
                try
                {
                    racun.journalRaw = draft.PropertyItemCollection.GetString(DraftPropertyType.Journal);
                }
                catch (Exception exj)
                {
                    racun.journalRaw = String.Empty;
                    OnLogger.OnErrorLog("Error on preparing journal parameter; ", exj);
                }
            }

            racun.stavkeRacuna = stavkeRacuna;
            racun.OrgJedID = (int) host.User.Point.Sector.Ptr;

            // Newtonsoft honours DataContract, so only DataMember members are written, and
            // DefaultValueHandling.Ignore drops nulls and zeros, such as a zero procenatPopusta or
            // a missing journalRaw.
            string json = JsonConvert.SerializeObject(racun, Formatting.None,
                new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat,
                    Formatting = Formatting.Indented
                });

            // Built directly rather than through ReplicatorGetStatusFactory, so no
            // HasConfiguration check applies here.
            var cmd = new ReplicatorCommand(new ReplicatorGetStatus(replicatorConfiguration, json));
            HttpStatusCodeResult result = cmd.Execute();
            // Any non-OK result, mapped exceptions included, stores the body for retry; the
            // message is cut to 490 characters and Finished is passed through.
            if (result.Repeater)
            {
                string msg = result.Message;
                if (msg.Length > 490)
                    msg = msg.Substring(0, 490);

                Errors err = host.OnSetLayaltyTransactionForRetry(draft.GuidHeaderReceipt, json, msg, result.Finished, -15, 20);
                if(err != null)
                    OnLogger.OnDebugLog("host.OnSetLayaltyTransactionForRetry error >> " + err.Message);
            }
        }
    }
}
