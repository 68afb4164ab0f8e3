/*
 * Holds the connection and resolving options for the terminal interface, with defaults set in the
 * constructor and a loader from a string dictionary. Also defines the event argument types used
 * for three cases: when an unfinished transaction waits for confirmation, completion or voice
 * authorisation; when the outcome of such a resolution is reported; and when an amount must be
 * confirmed. Resolving argument types expose a settable ResolveWith whose default is the first
 * enum member, DoNothing, except where the first member is named otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dratetia.ePay
{
    public class ePayInterfaceSettings
    {
        public ePayInterfaceSettings()
        {
            // Defaults are localhost port 6666, a 40000 ms (40 s) timeout and a 5000 ms connect
            // timeout. ResolveWaitingVoiceAuthorisation, HoldConnectionOpen and VerboseLogging are
            // not set here, so they stay false.
            Port = (6666);
            IP = "127.0.0.1";
            Timeout = 40000;
            ConnectTimeout = 5000;
            ResolveWaitingCompletion = false;
            ResolveWaitingConfirmation = false;
            AllowResolvingDuringTransaction = false;
        }

        public string IP { get; set; }
        public int Port { get; set; }
        public int Timeout { get; set; }
        public int ConnectTimeout { get; set; }
        public bool ResolveWaitingConfirmation { get; set; }
        public bool ResolveWaitingVoiceAuthorisation { get; set; }
        public bool ResolveWaitingCompletion { get; set; }        
        public bool AllowResolvingDuringTransaction { get; set; }
        public bool HoldConnectionOpen { get; set; }
        public bool VerboseLogging { get; set; }

        /// <summary>
        /// IP, Port and Timeout are required; a missing key throws KeyNotFoundException. Other keys
        /// are optional and keep the constructor defaults.
        /// </summary>
        public static ePayInterfaceSettings FromDictionary(Dictionary<string, string> dictionary)
        {
            var settings = new ePayInterfaceSettings();

            settings.IP = dictionary["ePay.Communication.IP"];
            // Parsing as UInt16 restricts the port to 0..65535; "70000" throws OverflowException.
            settings.Port = UInt16.Parse(dictionary["ePay.Communication.Port"]);
            settings.Timeout = Int32.Parse(dictionary["ePay.Communication.Timeout"]);

            string val;
            // Boolean.Parse accepts "true" or "False" in any case but throws FormatException on
            // "1" or "yes". ResolveWaitingVoiceAuthorisation, HoldConnectionOpen and
            // VerboseLogging have no key here.
            if (dictionary.TryGetValue("ePay.Resolve.WaitingConfirmation", out val)) settings.ResolveWaitingConfirmation = Boolean.Parse(val);
            if (dictionary.TryGetValue("ePay.Resolve.WaitingCompletion", out val)) settings.ResolveWaitingCompletion = Boolean.Parse(val);
            if (dictionary.TryGetValue("ePay.Resolve.AllowDuringTransaction", out val)) settings.AllowResolvingDuringTransaction = Boolean.Parse(val);
            if (dictionary.TryGetValue("ePay.Communication.ConnectTimeout", out val)) settings.ConnectTimeout = Int32.Parse(val);

            return settings;
        }        

        public override string ToString()
        {
            // The placeholders are out of order on purpose: {6} is ConnectTimeout, the last
            // argument.
            return String.Format("Terminal {0}:{1}, timeout {2} ms, connectTimeout {6} ms. ResolveWaitingConfirmation: {3}, ResolveWaitingCompletion: {4}, AllowResolvingDuringTransaction: {5}",
                IP, Port, Timeout, ResolveWaitingConfirmation, ResolveWaitingCompletion, AllowResolvingDuringTransaction, ConnectTimeout);
        }
    }


    public class WaitingConfirmEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            ConfirmTransactionAndRetry,
            RejectTransactionAndRetry,
        }

        /// <summary>
        /// Defaults to DoNothing, the enum's zero value.
        /// </summary>
        public ResolvingAction ResolveWith { get; set; }

        public object EcrTag { get; set; }

        /// <summary>
        /// These are set only inside the library; a handler reads them and chooses ResolveWith.
        /// </summary>
        public string TerminalName { get; internal set; }
        public int InvoiceNumber { get; internal set; }
        public bool InTheMiddleOfTransaction { get; internal set; }
        public Messages.ePayTrRsp UnfinishedTransactionDetail { get; internal set; }

    }

    public class WaitingCompletionEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            AcceptTransactionAndRetry,
            RejectTransactionAndRetry,
        }

        /// <summary>
        /// Defaults to DoNothing, the zero value.
        /// </summary>
        public ResolvingAction ResolveWith { get; set; }

        public object EcrTag { get; set; }

        public int ActualAmount { get; set; }
        public string TerminalName { get; set; }
        public int InvoiceNumber { get; set; }

        public bool ResolvingDataPresent { get; set; }
        public string ApprovalCode { get; set; }
        public string AuthorizationSequence { get; set; }
        /// <summary>
        /// Nullable, so a missing amount is distinguishable from zero.
        /// </summary>
        public Int32? AuthorizedAmount { get; set; }

        public bool InTheMiddleOfTransaction { get; set; }

        public Messages.ePayTrRsp UnfinishedTransactionDetail { get; set; }
    }

    public class WaitingVoiceAuthorisationEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            ApproveTransactionAndRetry,
            DeclineTransactionAndRetry,
        }

        public ResolvingAction ResolveWith { get; set; }

        public object EcrTag { get; set; }

        public int InvoiceNumber { get; set; }
        public string ApprovalCode { get; set; }        

        public Messages.ePayTrRsp UnfinishedTransactionDetails { get; set; }
    }

    public class ResolvedWaitingCompletionDetailsEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            Confirm,
            Reject
        }

        public string TerminalName { get; set; }
        public int PreauthInvoiceNumber { get; set; }
        public object EcrTag { get; set; }

        public Messages.ePayTransactionResponse CompletionResponse { get; set; }
        
        /// <summary>
        /// Starts at DoNothing unless a handler sets it.
        /// </summary>
        public ResolvingAction ResolveWith { get; set; }

    }

    public class ResolvedWaitingVoiceAuthorisationDetailsEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            Confirm,
            Reject
        }

        public Messages.ePayTransactionResponse VoiceAuthorisationResponse { get; set; }
        
        public ResolvingAction ResolveWith { get; set; }

        public object EcrTag { get; set; }
    }

    public class ResolvedWaitingConfirmDetailsEventArgs : EventArgs
    {
        public enum ActionResult
        {
            Error,
            Confirmed,
            Rejected
        }

        public string TerminalName { get; internal set; }
        public int InvoiceNumber { get; internal set; }

        /// <summary>
        /// Defaults to Error, the zero value, until the library sets it.
        /// </summary>
        public ActionResult Result { get; internal set; }

        public object EcrTag { get; internal set; }
    }

    public class ConfirmAmountEventArgs : EventArgs
    {
        public Messages.Async.ePayConfirmAmountReq Request { get; internal set; }

        public Int32 ConfirmedAmount { get; set; }

        public bool CancelTransaction { get; set; }

        public string CustomData {
            get {
                // Joins entries as "key:value" pairs separated by commas, in dictionary
                // enumeration order; for example {ref:7, lane:2} gives "ref:7,lane:2". ToLower
                // here also covers keys added directly through CustomDataDictionary.
                return String.Join(",", _dict.Select(kvp => kvp.Key.ToLower() + ":" + kvp.Value).ToArray());
            }
        }

        private Dictionary<string, string> _dict = new Dictionary<string, string>();

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it show up in
        /// CustomData.
        /// </summary>
        public Dictionary<string, string> CustomDataDictionary {
            get {
                return _dict;
            }
        }

        /// <summary>
        /// Splits on commas, then on the first colon only, so "time:12:30" stores key "time" with
        /// value "12:30". Null or empty input does nothing. An entry without a colon throws
        /// ArgumentException, but only after earlier pairs have already been stored.
        /// </summary>
        public void SetCustomData(string customDataString) {
            if (String.IsNullOrEmpty(customDataString)) return;

            string[] parts = customDataString.Split(',');

            foreach (string s in parts) {
                // The limit of two keeps later colons in the value.
                string[] arg = s.Split(new char[] { ':' }, 2);
                if (arg.Length != 2) throw new ArgumentException("CustomData must be in format: Key1:Value1,Key2:Value2");

                SetCustomData(arg[0], arg[1]);
            }
        }

        public void SetCustomData(string key, string data) {
            // An empty key, such as from ":v", is rejected here even when it comes through the
            // string overload.
            if (String.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
            // Lowercasing merges "Ref" and "REF" into one entry, and the later value wins.
            key = key.ToLower();

            if (CustomDataDictionary.ContainsKey(key))
                CustomDataDictionary[key] = data;
            else
                CustomDataDictionary.Add(key, data);
        }

        public String AcquirerTid { get; set; }
    }
}
