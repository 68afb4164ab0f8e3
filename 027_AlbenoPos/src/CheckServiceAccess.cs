/*
 * Polls a web address on a background thread and reports each result through the CheckWebService
 * event. getCheckServiceAccess builds the instance with a poll period, startThreadWebService
 * starts the loop and stopThreadWebService aborts it. Each pass issues a GET, maps the outcome to
 * an EventWebService value, raises the event and sleeps for the period. The event fires on the
 * worker thread, so handlers that touch Windows Forms controls must marshal to the UI thread.
 */
using System.Threading;
using System.Net;
using System;

namespace Albeno.Pos
{
    public class CheckServiceAccess
    {
        public event EventHandler<EventCheckedWebService> CheckWebService;
        private string webServiceAddress = string.Empty;
        private Thread threadWebService;
        private int periodWebService;
        private static CheckServiceAccess checkServiceAccess;

        private int counter = 0;

        /// <summary>
        /// Copies the delegate first so an unsubscribe between the null check and the call cannot
        /// leave a null handler.
        /// </summary>
        private void WhileCheckingWebService(EventCheckedWebService _event)
        {
            EventHandler<EventCheckedWebService> l_events = CheckWebService;

            if (l_events != null)
            {
                l_events(this, _event);
            }
        }


        /// <summary>
        /// Provera da li je servis dostupan i servis Checker-a je dostupan
        /// </summary>
        public enum EventWebService
        {
            UNDEFINED = 0,
            /// <summary>
            /// Reported for any exception from the request, not only for permission or reachability
            /// problems.
            /// </summary>
            INSUFFICIENT_PRIVILEGES_OR_SERVER_NOT_ACCESSIBLE,
            /// <summary>
            /// HttpStatusCode.OK
            /// </summary>
            STATUS_OK,
            /// <summary>
            /// != HttpStatusCode.OK
            /// </summary>
            STATUS_NOT_OK
        }

        /// <summary>
        /// EventHandler za status servis
        /// </summary>
        public class EventCheckedWebService : EventArgs
        {
            private EventWebService serviceState;

            public EventWebService ServiceState
            {
                get { return serviceState; }
                set { serviceState = value; }
            }
        }

        /// <summary>
        /// A null period falls back to the configurator's value as read at this moment; the period
        /// is in milliseconds because it goes to Thread.Sleep.
        /// </summary>
        private CheckServiceAccess(int? periodWebServis, string URL)
        {
            webServiceAddress = URL;
            if (periodWebServis == null)
            {
                this.periodWebService = CheckServiceAccessConfigurator.period_interval_peek_web_service;
            }
            else
            {
                this.periodWebService = (int)periodWebServis;
            }
        }

        /// <summary>
        ///  Period checker za interval peek statusa servisa od 15 sekundi
        /// </summary>
        /// <returns></returns>
        public static CheckServiceAccess getCheckServiceAccess(int? periodWebServis, string URL)
        {
            // Each call creates a new instance and replaces the static reference; earlier
            // instances and their threads keep running.
            checkServiceAccess = new CheckServiceAccess(periodWebServis, URL);
            return checkServiceAccess;
        }

        public void startThreadWebService()
        {
            // A second call starts another loop and keeps only the newest thread in the field, so
            // stop reaches only that one.
            threadWebService = new Thread(webService);
            threadWebService.Start();
        }

        public void stopThreadWebService()
        {
            if (threadWebService != null)
                threadWebService.Abort();
        }

        private void webService()
        {
            while (true)
            {
                EventCheckedWebService eventService = new EventCheckedWebService();
                // Every path below overwrites this, so subscribers never receive UNDEFINED from
                // this loop.
                eventService.ServiceState = EventWebService.UNDEFINED;
                try
                {
                    counter++;

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(webServiceAddress);
                    // GetResponse throws WebException for error statuses such as 404 or 500, so
                    // those reach the catch; STATUS_NOT_OK appears only for a non-200 response
                    // that does not throw.
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            eventService.ServiceState = EventWebService.STATUS_OK;
                        }
                        else
                        {
                            eventService.ServiceState = EventWebService.STATUS_NOT_OK;
                        }

                        request.Abort();
                        response.Close();
                        request = null;

                        // Only a pass that gets a response checks the counter; at exactly 500 it
                        // resets to 0 and forces a full collection.
                        if (counter == 500)
                        {
                            counter = 0;
                            GC.Collect();
                        }
                    }
                }
                catch
                {
                    eventService.ServiceState = EventWebService.INSUFFICIENT_PRIVILEGES_OR_SERVER_NOT_ACCESSIBLE;
                }

                WhileCheckingWebService(eventService);
                // The pause starts after the event, so one cycle lasts the request time plus the
                // period, about 15 s plus the request with the default 15000.
                Thread.Sleep(periodWebService);
            }
        }
    }

    /// <summary>
    ///  General configurator that you'll use not to make the code mass up with
    ///  magic strings and mumbles.
    /// </summary>
    class CheckServiceAccessConfigurator
    {
        public static int period_interval_peek_web_service = 15000;
    }
}
