using System.ComponentModel;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The kinds of the chosen way of payment (cash, card or cheque kinds); the current one is PaymentSubmethod.
    /// </summary>
    internal class Subpaids : Rows
    {
        private PaymentSubethodCollection list;

        [Browsable(false)]
        [DefaultValue(null)]
        public PaymentSubethodCollection List
        {
            get { return list; }
            set { list = value; Reset(); }
        }

        [Browsable(false)]
        public PaymentSubmethod PaymentSubmethod
        {
            get { return Current == -1 ? null : list[Current]; }
        }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            return new[] { list[index].Name };
        }
    }
}
