using System.ComponentModel;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The results of a search (items, partners, persons, journal entries): code and name of each. The preview
    /// model is the layout the dialog asks for; every layout shows the rows as they are here.
    /// </summary>
    internal class Results : Rows
    {
        private Search.ResultCollection list;

        [Browsable(false)]
        [DefaultValue(null)]
        public Search.ResultCollection List
        {
            get { return list; }
            set { list = value; Reset(); }
        }

        [Browsable(false)]
        public ResultExtendedPreviewModel ResultExtendedPreviewModel { get; set; }

        protected override int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        protected override string[] Row(int index)
        {
            Search.Result result = list[index];
            return new[] { result.Id + "  " + result.Name, result.Tag };
        }
    }
}
