/*
 * Navigates a ResultCollection in pages of MaxRowsOnPage rows, tracking the selected index and the
 * first index on the current page. Moves go by item, by page or straight to an index. The Changed
 * and SelectedIndexChanged events report updates.
 */
using System;
using static Albeno.Pos.Search;

namespace Albeno.Pos.UI.Controls
{
    internal interface IResultCollectionNavigator
    {
        int MaxRowsOnPage { get; set; }
        ResultCollection List { get; set; }
        int SelectedIndex { get; }
        int FirstIndexOnPage { get; }

        void CalculateFirstIndexOnPage(int current);
        void Previous();
        void Next();
        void Select(int index);
        void PreviousPage();
        void NextPage();
        void ToSelectedItemPage();
        void SelectFirstOnCurrentPage();
 
        event EventHandler Changed;
        event EventHandler SelectedIndexChanged;
    }
}
