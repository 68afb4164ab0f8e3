namespace Albeno.Pos.Discounts {
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using Albeno.Pos;
    using Albeno.Pos.Devices;
    using Albeno.Pos.Devices.ThermalPrinter;
    using Albeno.Pos.Discounts;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Controls;
    using Albeno.Pos.UI.Forms;
    using System.Windows.Forms;
    using global::WebServiceBonitet;
    using Albeno.Fiscal.Common;

    // The partner days (payment deferral) of a credit sale, apart from DiscountAmountDiscountApplicator.cs:
    // they ask the Bonitet service and the cashier through the Rights, Bonitet, Wait and MessageAlert
    // dialogs (UI layer), so they join the build with them.
    internal class PartnerDaysManagerPartnerService : IPartnerDaysManager {
        private const string procedureExecuteOnHoldBonitet = "sp_GetDokumentPodaciParametriWebService";
        private int days;
        private string name;
        private PartnerDaysTicketsV3 tickets;
        private decimal total;
        private long unit;
        private IPartnerDaysManager manager;
        private Host host;

        private readonly string webServiceUrlBonitet;

        internal PartnerDaysManagerPartnerService(Host host, PartnerDaysTicketsV3 tickets, decimal total, string name, IPartnerDaysManager manager) {
            this.tickets = tickets;
            this.total = total;
            this.name = name;
            this.manager = manager;
            this.host = host;
            days = tickets.Days;
            webServiceUrlBonitet = string.Format(WebServiseConstants.WposUrl, host.User.Point.StaticItems.GetString(StaticItemType.IpWebServiceBonitet));
        }

        /// <summary>
        /// Returns the authorising user's pointer, or 0. A right missing from the user's set gives
        /// 0 without a prompt; a right stored as false opens the supervisor dialog.
        /// </summary>
        private int RightsUser(int right, string name, IWin32Window owner) {
            if (!host.User.Rights.Contains(right))
                return 0;
            if (((bool)host.User.Rights[right]) == false)
                return Rights(right, name, owner);
            else
                return host.User.Ptr;
        }

        private int Rights(int right, string name, IWin32Window owner) {
            Rights rights = new Rights(host, right, name);
            rights.ShowDialog(owner);
            return rights.Result;
        }

        public DialogResult GetDialogResult(IWin32Window owner) {
            // Both a missing reply and a reply that carries an error count as the service being
            // offline.
            if ((tickets.Tickets == null) || (tickets.Tickets.Error != null))// BONITET OFF LINE !
            {
                Logger.Log.Debug("Executing GetDialogResult [PartnerDaysManagerPartnerService]...Web service is OFF LINE!" + (tickets.Tickets == null ? "SERVIS ZA BONITET NIJE DOSTUPAN!!!" : tickets.Tickets.Error));
                MessageAlert.Show(owner, tickets.Tickets == null ? "SERVIS ZA BONITET NIJE DOSTUPAN!!!" : tickets.Tickets.Error);

                // Right 28 allows selling on credit while the service is down. Without the right
                // already granted, a supervisor dialog is shown; a result of 0 means nobody
                // authorised it.
                int wposUser = RightsUser(28, "PRAVO RADA KADA BONITET NIJE DOSTUPAN!", owner);
                if (wposUser > 0) {
                    Logger.Log.Debug(string.Format("_user {0} has rights to work off line", wposUser));
                    // The fallback manager (partner tags or none) sets the days; only a confirmed,
                    // non-cancelled choice is logged with the authorising user.
                    DialogResult resultOffLine = manager.GetDialogResult(owner);
                    if (resultOffLine != System.Windows.Forms.DialogResult.Cancel) {
                        // Days must be copied before logging so the entry and the Days property
                        // both show the fallback value, not the one from the service.
                        days = manager.Days;
                        //save sequence + user -off line
                        Host.InsertInputTimeSpan(string.Format("[{0}];{1}", days, name), DateTime.Now, DateTime.Now, PromptSpanLogType.BonitetOffLine, wposUser, host.ConnectionString, host.User.Point.Sector.Ptr, host.PosNumber);
                    }

                    Logger.Log.Debug(string.Format("resultOffLine. Get dialog.Result = {0}, days = {1}", resultOffLine, days));
                    return resultOffLine;
                } else {
                    return DialogResult.Cancel;
                }

            } // END BONITET OFF LINE !

            Logger.Log.Debug("Trying to determine realization date. Asking user for number of days until the realization. (PartnerDaysManagerPartnerService)");
            var bonitetResultParameters = Bonitet.Show(owner, total, tickets, name);
            return bonitetResultParameters.Results;
        }

        public int Days {
            get {
                return days;
            }
        }

        /// <summary>
        /// Sends a Hold to the credit service for the document on the basket. Empty query results,
        /// or a null basket, end quietly without any call; the DataSet is always disposed.
        /// </summary>
        public void ExecuteOnHoldBonitet(Albeno.Pos.Basket basket) {

            if (basket == null) {
                Logger.Log.Warn("PartnerDaysManagerPartnerService (ExecuteOnHoldBonitet) basket is null.");
                return;
            }

            string organisationalUnit;
            string partner;
            string number;
            var date = DateTime.MinValue;
            string documentType;
            string ptr;

            DataSetErrorInfo dsInfo = null;

            Logger.Log.Debug(string.Format("PartnerDaysManagerPartnerService (ExecuteOnHoldBonitet). Calling {1} procedure: @Fk_DOkument = {0}", basket.DropServer, procedureExecuteOnHoldBonitet));
            try {
                dsInfo = Sql.KreirajDatasetErrorInfoPodaci(procedureExecuteOnHoldBonitet,
                                                            new object[,]{
                                                                {"@Sifra_Preduzeca",this.host.User.Point.Sector.Unit.Ptr},
                                                                {"@Fk_Dokument",basket.DropServer},
                                                            }, false, "hubie");

                if (dsInfo == null) {
                    Logger.Log.Debug(String.Format("{0} procedure executed: dsInfo == null", procedureExecuteOnHoldBonitet));
                    return;
                }

                if (dsInfo.Tables.Count == 0) {
                    Logger.Log.Debug(String.Format("{0} procedure executed: dsInfo.Tables.Count == 0", procedureExecuteOnHoldBonitet));
                    return;
                }

                if (dsInfo.Tables[0].Rows.Count == 0) {
                    Logger.Log.Debug(String.Format("{0} procedure executed: dsInfo.Tables[0].Rows.Count == 0", procedureExecuteOnHoldBonitet));
                    return;
                }

                organisationalUnit = dsInfo.Tables[0].Rows[0]["Fk_OrgJedinica"].ToString();
                partner = dsInfo.Tables[0].Rows[0]["Fk_Partner"].ToString();
                number = dsInfo.Tables[0].Rows[0]["Broj_Dokumenta"].ToString();
                date = SCO.Converter.Convert2DatumShort(dsInfo.Tables[0].Rows[0]["Datum_Dokumenta"].ToString());
                documentType = dsInfo.Tables[0].Rows[0]["Fk_VrstaDokument"].ToString();
                ptr = dsInfo.Tables[0].Rows[0]["Stari_Pk_Id"].ToString();
                // The date goes out in ISO-like form, e.g. 2024-03-05T00:00:00, and the hold
                // amount is this manager's total.
                Logger.Log.Debug(string.Format("...HoldParameterGenerator parameters: unit={0}, sector={1}, partner={2}, ptr={3}, number={4}, date={5}, document={6}, hold={7}, url={8}", this.host.User.Point.Sector.Unit.Ptr, organisationalUnit, partner, ptr, number, date.ToString("yyyy-MM-ddTHH:mm:ss"), documentType, total, webServiceUrlBonitet));

                ISoapParameterGenerator holdParameterGenerator = new HoldParameterGenerator(this.host.User.Point.Sector.Unit.Ptr.ToString(), organisationalUnit, partner, ptr, number, date.ToString("yyyy-MM-ddTHH:mm:ss"), documentType, total.ToString(), webServiceUrlBonitet);


                string holdReslutBuffer = new WebServiceWposInvokeWrapper(holdParameterGenerator).ResultBuffer();
                HoldResults holdResults = new HoldResults(holdReslutBuffer);


                Holds holds = holdResults.GetHolds();
                // An error from the service is only logged; nothing is thrown and the sale is not
                // stopped.
                if (string.IsNullOrEmpty(holds.Error)) {
                    Logger.Log.Debug("...Albeno.Wpos.Server/Service.asmx?op=Hold completed succesfully.");
                    return;
                } else {
                    Logger.Log.Debug("...Albeno.Wpos.Server/Service.asmx?op=Hold completed with errors; " + holds.Error);
                }
            } finally {
                if (dsInfo != null) {
                    dsInfo.Dispose();
                }
            }
        }
    }

    internal class PartnerDaysDefault {
        internal IPartnerDaysManager Create(Host host, DateTime start, string partner, decimal total) {
            // Only the first tag's Regular value is used for the days.
            if ((host.User.Point.Sector.Partner.Tags != null) && (host.User.Point.Sector.Partner.Tags.Count > 0)) {
                Logger.Log.Debug("Genetaring IPartnerDaysManager interface ==> PartnerDaysManagerPartnerTags");
                return new PartnerDaysManagerPartnerTags(start, host.User.Point.Sector.Partner.Tags[0].Regular, partner, total);
            } else {
                Logger.Log.Debug("Genetaring IPartnerDaysManager interface ==> PartnerDaysManagerNone");
                return new PartnerDaysManagerNone();
            }
        }
    }

    internal class PartnerDaysManager {
        private string partner;
        private Host host;
        private int ptr;

        internal IPartnerDaysManager Create(Host host, DateTime start, string partner, decimal total, int ptr) {
            // The default manager is always built first so that PartnerDaysManagerPartnerService
            // can fall back to it when the service is offline.
            IPartnerDaysManager defaultIPartnerDaysManager = new PartnerDaysDefault().Create(host, start, partner, total);
            this.partner = partner;
            this.host = host;
            this.ptr = ptr;
            if (host.User.Point.StaticItems.GetBoolean(StaticItemType.EnableBonitet)) {
                string webServiceUrlBonitet = string.Format(WebServiseConstants.WposUrl, host.User.Point.StaticItems.GetString(StaticItemType.IpWebServiceBonitet));
                Logger.Log.Debug(string.Format("Generating IPartnerDaysManager interface PartnerDaysManagerPartnerService ==> URL={0}", webServiceUrlBonitet));

                return new PartnerDaysManagerPartnerService(host, CallWebService(webServiceUrlBonitet), total, partner, defaultIPartnerDaysManager);
            } else {
                Logger.Log.Debug("Generating IPartnerDaysManager interface PartnerDaysDefault");
                return defaultIPartnerDaysManager;
            }
        }

        /// <summary>
        /// The Wait dialog is closed only on the normal path; an exception from the service call or
        /// PartnerDays leaves it open.
        /// </summary>
        private PartnerDaysTicketsV3 CallWebService(string url) {

            Wait wait = Wait.Show(string.Format("Provera boniteta za {0} u toku...", partner));
            ISoapParameterGenerator ticketV3ParameterGenerator = new TicketV3ParameterGenerator(host.User.Point.Sector.Unit.Ptr.ToString(), ptr.ToString(), url);
            string ticketV3ResultBuffer = new WebServiceWposInvokeWrapper(ticketV3ParameterGenerator).ResultBuffer();
            TicketsV3Results ticketsV3Results = new TicketsV3Results(ticketV3ResultBuffer);
            TicketsV3 ticketV3 = ticketsV3Results.GetTicketsV3();

            BasketWpos basket = new BasketWpos();
            // Days come from the host in basket.Ptr2, not from the service. A host error is copied
            // into ticketV3.Error, which makes GetDialogResult take the offline path.
            Errors errors = host.PartnerDays(basket, ptr);
            if (errors != null) {
                Logger.Log.Debug("CallWebService ==> PartnerDaysTicketsV3; Error" + errors.Message);
                ticketV3.Error = errors.Message;
            }
            wait.Close();
            return new PartnerDaysTicketsV3((int)basket.Ptr2, ticketV3);
        }


    }

    internal class PartnerDaysTicketsV3 {
        private int days;
        private TicketsV3 ticketsV3;

        internal PartnerDaysTicketsV3(int days, TicketsV3 ticketsV3) {
            this.days = days;
            this.ticketsV3 = ticketsV3;
        }

        internal int Days {
            get {
                return days;
            }
        }

        /// <summary>
        /// Null when no reply came back; GetDialogResult reads a null value, or a set Error, as the
        /// service being unavailable.
        /// </summary>
        internal TicketsV3 Tickets {
            get {
                return ticketsV3;
            }
        }
    }

}
