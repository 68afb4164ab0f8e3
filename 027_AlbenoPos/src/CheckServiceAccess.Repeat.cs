/*
 * Polls a web address on its own thread and reports each result through the CheckWebService event.
 * getCheckServiceAccess builds an instance with the given period, or the configurator default when
 * none is given, and stores it in a static field. startThreadWebService then starts the polling
 * loop, and stopThreadWebService aborts it. Each pass sends one request, maps the outcome to an
 * EventWebService value, raises the event and sleeps for the period.
 */
using System;
using System.Net;
using System.Threading;

namespace Albeno.Pos
{
    public class CheckServiceAccess
    {
        #region Employee's

        public class EventCheckedWebService : EventArgs
        {
            private EventWebService serviceState;

            public EventWebService ServiceState
            {
                get { return serviceState; }
                set { serviceState = value; }
            }

        }
        public enum EventWebService
        {
            UNDEFINED,
            INSUFFICIENT_PRIVILEGES_OR_SERVER_NOT_ACCESSIBLE,
            STATUS_OK,
            STATUS_NOT_OK
        }

        public event EventHandler<EventCheckedWebService> CheckWebService;
        private void WhileCheckingWebService(EventCheckedWebService _event)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot lead to calling null.
            EventHandler<EventCheckedWebService> handler = CheckWebService;
            if (handler != null)
                handler(this, _event);
        }
        private Thread threadWebService;
        private String webServiceAddress = string.Empty;
        private int periodWebService;
        private static CheckServiceAccess checkServiceAccess;
        private int counter;
        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// The period is in milliseconds because it goes to Thread.Sleep; null picks the
        /// configurator default of 15000, i.e. 15 seconds.
        /// </summary>
        private CheckServiceAccess(int? periodWebServis, string URL)
        {
            webServiceAddress = URL;
            if (!periodWebServis.HasValue)
                this.periodWebService = CheckServiceAccessConfigurator.period_interval_peek_web_service;
            else
                this.periodWebService = periodWebServis.Value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Instance
        /// </summary>
        /// <param name="periodWebServis">Period between checks of the web service</param>
        /// <param name="URL">Web service address</param>
        /// <returns></returns>
        public static CheckServiceAccess getCheckServiceAccess(int? periodWebServis, string URL)
        {
            // Every call replaces the static instance with a new one; an earlier instance and its
            // thread are not stopped here.
            checkServiceAccess = new CheckServiceAccess(periodWebServis, URL);
            return checkServiceAccess;
        }
        /// <summary>
        /// Start websevice
        /// </summary>
        public void startThreadWebService()
        {
            this.threadWebService = new Thread(webService);
            this.threadWebService.Start();
        }
        /// <summary>
        /// Stop websevice
        /// </summary>
        public void stopThreadWebService()
        {
            // Aborts the thread most recently started by this instance, and does nothing when none
            // was started.
            if (threadWebService != null)
                threadWebService.Abort();
        }

        /// <summary>
        /// Checking webservice online
        /// </summary>
        private void webService()
        {
            // Runs until the thread is aborted, and each event is raised on this thread rather
            // than the UI thread.
            while (true)
            {
                CheckServiceAccess.EventCheckedWebService webSErvice = new CheckServiceAccess.EventCheckedWebService();
                webSErvice.ServiceState = CheckServiceAccess.EventWebService.UNDEFINED;
                try
                {
                    counter++;
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(webServiceAddress);
                    using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                    {
                        // GetResponse throws WebException for 4xx and 5xx statuses, so those reach
                        // the catch block; STATUS_NOT_OK is set only for other non-200 statuses
                        // that come back without an exception.
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            webSErvice.ServiceState = CheckServiceAccess.EventWebService.STATUS_OK;
                        }
                        else
                        {
                            webSErvice.ServiceState = CheckServiceAccess.EventWebService.STATUS_NOT_OK;
                        }
                        request.Abort();
                        resp.Close();
                        request = null;
                        // The counter rises on every attempt but is checked only here, after a
                        // response arrives; when it equals 500 it is reset and a full collection
                        // is forced.
                        if (counter == 500)
                        {
                            counter = 0;
                            GC.Collect();
                        }
                    }
                }
                catch
                {
                    // Every failure, whether a bad address, a timeout or an error status, is
                    // reported with this single value.
                    webSErvice.ServiceState = CheckServiceAccess.EventWebService.INSUFFICIENT_PRIVILEGES_OR_SERVER_NOT_ACCESSIBLE;
                }
                this.WhileCheckingWebService(webSErvice);
                // The period starts only after the event handlers return, so slow handlers
                // lengthen the gap between checks.
                Thread.Sleep(this.periodWebService);
            }
        }

        #endregion
    }
}
