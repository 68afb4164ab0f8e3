/*
 * Builds the pipe-separated request lines sent to the terminal and decodes two of its replies.
 * Most request classes write, in Encode, the terminal name, a three-digit command code and then
 * their fields as one line. The response classes fill their properties in DecodeInternal from
 * message parts that arrive already split.
 */
using System.Collections.Generic;
using System.Linq;
namespace Dratetia.ePay.Messages.Internal
{
    class CancelReq : IePayRequest
    {
        public string TerminalName { get; set; }

        /// <summary>
        /// Unlike the other requests, the result holds only the code, with no terminal name and no
        /// separators.
        /// </summary>
        public string Encode()
        {
            return "001";
        }
    }

    class ConfirmAmountRsp : IePayRequest
    {
        public string TerminalName { get; set; }

        public decimal Amount { get; set; }

        public bool CancelTransaction { get; set; }

        public Dictionary<string, string> CustomData { get; set; }

        public string AcquirerTid { get; set; }

        /// <summary>
        /// CustomData must not be null, because Select is called on it. Entries are joined as
        /// key:value pairs separated by commas, so {a:1, b:2} gives "a:1,b:2". Amount is written in
        /// the current culture's decimal format.
        /// </summary>
        public string Encode()
        {
            return string.Format("{0}|070|{1}|{2}|{3}|{4}", TerminalName, Amount, CancelTransaction ? 1 : 0, string.Join(",", CustomData.Select(kpv => kpv.Key + ":" + kpv.Value).ToArray()), AcquirerTid);
        }
    }

    class ScreenReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Json { get; set; }

        internal string CommandId { get; set; }

        public bool IsIdle { get; set; }

        /// <summary>
        /// The command code is taken from CommandId rather than being fixed, Json is placed between
        /// the pipes as it is, and IsIdle is written as 1 or 0.
        /// </summary>
        public string Encode()
        {
            return string.Format("{0}|{1}|{2}|{3}", TerminalName, CommandId, Json, IsIdle ? 1 : 0);
        }
    }

    class CRFormReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Title { get; set; }

        public string Line1 { get; set; }

        public string Line2 { get; set; }

        public int TimeoutForKey { get; set; }

        public int TimeoutForString { get; set; }

        public string Encode()
        {
            return string.Format("{0}|080|{1}|{2}|{3}|{4}|{5}", TerminalName, this.Title, Line1, Line2, TimeoutForKey, TimeoutForString);
        }
    }

    class CRWaitForStatusReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public int Timeout { get; set; }

        public bool WaitForCardRemoved { get; set; }

        public int? BeepAfter { get; set; }

        /// <summary>
        /// Code 064 is sent when waiting for the card to be removed, and 065 otherwise. Without
        /// BeepAfter the timeout is repeated, so Timeout 30 with the flag off gives "T|065|30|30".
        /// </summary>
        public string Encode()
        {
            return string.Format("{0}|{1}|{2}|{3}", TerminalName, WaitForCardRemoved ? "064" : "065", Timeout, BeepAfter.HasValue ? BeepAfter : Timeout);
        }
    }

    class CRStateReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            // The line ends with a separator and carries no fields after the code.
            return string.Format("{0}|062|", TerminalName);
        }
    }

    /* Responses ------------------------------------------ */

    /// <summary>
    /// Response to the daily closing request.
    /// </summary>
    public sealed class ePayDailyClosingRsp : ePayResponseBase
    {
        public string TerminalId { get; set; }

        public ePayDailyClosingRsp()
            : base(true, false)
        {
        }

        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
        }
    }

    class ePayCRStateRsp : ePayResponseBase
    {
        public int Request { get; private set; }

        public int Response { get; private set; }

        public ePayCRStateRsp()
            : base(true, false)
        {
        }

        /// <summary>
        /// Parts 2 and 3 must be integer text, or int.Parse throws FormatException. A message with
        /// fewer than four parts throws IndexOutOfRangeException.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            Request = int.Parse(msgParts[2]);
            Response = int.Parse(msgParts[3]);
        }
    }

}
