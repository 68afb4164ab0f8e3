using Albeno.Pos.Kpos2;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Kpos document import: the cashier picks the selection (Current) and types or scans the
    /// document number (Buffer), which the header shows; Choose closes it with DialogResult OK.
    /// </summary>
    class Kpos2Select : ChoiceDialog
    {
        private readonly SelectCollection selects;
        private string number = string.Empty;

        public Kpos2Select(SelectCollection selects)
        {
            this.selects = selects;
            this.header.Ptr = 361;
            for (int i = 0; i < selects.Count; i++)
            {
                AddChoice(i.ToString(), selects[i].Name);
            }
        }

        public Select Current
        {
            get { return SelectedCode == null ? null : selects[int.Parse(SelectedCode)]; }
        }

        public long Buffer
        {
            get { return number.Length == 0 ? 0 : long.Parse(number); }
        }

        public override void OnBuffer(string buffer)
        {
            long value;
            if (long.TryParse(buffer, out value))
            {
                number = buffer;
                header.Buffer = number;
            }
        }

        protected override bool OnDigit(char digit)
        {
            number += digit;
            header.Buffer = number;
            return true;
        }

        protected override bool OnDelete()
        {
            if (number.Length > 0)
            {
                number = number.Substring(0, number.Length - 1);
                header.Buffer = number.Length == 0 ? null : number;
            }
            return true;
        }
    }
}
