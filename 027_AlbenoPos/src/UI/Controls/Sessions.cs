using System.ComponentModel;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The sessions of a day's report: number, clerk and opening time of each.
    /// </summary>
    internal class Sessions : Rows
    {
        private Finish.SessionCollection list;

        [Browsable(false)]
        [DefaultValue(null)]
        public Finish.SessionCollection List
        {
            get { return list; }
            set { list = value; Reset(); }
        }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            Finish.Session session = list[index];
            return new[] { session.Ptr + "  " + session.User, session.Opened.ToString("dd.MM.yyyy HH:mm") };
        }
    }
}
