using System;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Pages through a result list for ResultsDisplay: the selected entry (-1 for none) and the
    /// first entry of the page shown, MaxRowsOnPage entries a page.
    /// </summary>
    internal class ResultCollectionNavigator : IResultCollectionNavigator
    {
        private ResultCollection list;
        private int selectedIndex = -1;
        private int firstIndexOnPage;

        public event EventHandler Changed;
        public event EventHandler SelectedIndexChanged;

        public int MaxRowsOnPage { get; set; }

        /// <summary>
        /// A new list keeps the selection and the page as they were.
        /// </summary>
        public ResultCollection List
        {
            get { return list; }
            set
            {
                list = value;
                OnChanged();
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public int FirstIndexOnPage
        {
            get { return firstIndexOnPage; }
        }

        private int Count
        {
            get { return list == null ? 0 : list.Count; }
        }

        public void CalculateFirstIndexOnPage(int current)
        {
            int first = (current <= 0 || MaxRowsOnPage <= 0) ? 0 : current - current % MaxRowsOnPage;
            if (first != firstIndexOnPage)
            {
                firstIndexOnPage = first;
                OnChanged();
            }
        }

        public void Previous()
        {
            if (selectedIndex > 0)
            {
                Select(selectedIndex - 1);
                ToSelectedItemPage();
            }
        }

        public void Next()
        {
            if (selectedIndex < Count - 1)
            {
                Select(selectedIndex + 1);
                ToSelectedItemPage();
            }
        }

        /// <summary>
        /// An index past the end selects the last entry; a negative one selects nothing.
        /// </summary>
        public void Select(int index)
        {
            int selected = index < 0 ? -1 : Math.Min(index, Count - 1);
            if (selected != selectedIndex)
            {
                selectedIndex = selected;
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        public void PreviousPage()
        {
            if (firstIndexOnPage > 0)
            {
                firstIndexOnPage = Math.Max(firstIndexOnPage - MaxRowsOnPage, 0);
                OnChanged();
            }
        }

        public void NextPage()
        {
            if (MaxRowsOnPage > 0 && firstIndexOnPage + MaxRowsOnPage < Count)
            {
                firstIndexOnPage += MaxRowsOnPage;
                OnChanged();
            }
        }

        public void ToSelectedItemPage()
        {
            CalculateFirstIndexOnPage(selectedIndex);
        }

        public void SelectFirstOnCurrentPage()
        {
            if (firstIndexOnPage < Count)
            {
                Select(firstIndexOnPage);
            }
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
