/*
 * Collects at most one message per ptr and returns them as one text block, holding back a block
 * equal to the last one returned.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class DiscountReportAssistant : IDiscountReportAssistant
    {
        private IDictionary<int, string> list;
        private string shownMessage;

        internal DiscountReportAssistant()
        {
            list = new Dictionary<int, string>();
            shownMessage = string.Empty;
        }

        /// <summary>
        /// The first message for a ptr wins; null or empty messages are ignored.
        /// </summary>
        public void AddMessage(int ptr, string message)
        {
            if(list.ContainsKey(ptr))
                return;

            if (!string.IsNullOrEmpty(message))
                list.Add(ptr, message);
        }

        public string Show()
        {
            if (list.Count == 0)
                return string.Empty;

            string result = string.Empty;

            foreach (KeyValuePair<int, string> pair in list)
            {
                result += pair.Value + System.Environment.NewLine;
            }

            list.Clear();

            // The list is already cleared, so a repeated block is dropped: adding the same
            // messages again after a Show and calling Show returns an empty string.
            if (shownMessage == result)
                return string.Empty;

            shownMessage = result;

            return result;
        }
    }
}
