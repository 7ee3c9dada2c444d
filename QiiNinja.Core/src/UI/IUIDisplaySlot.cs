/*
 * Declares one display slot of the UI, which holds a search key, current and initial sorted item
 * lists, a hit mask, a selected index and item, and visibility and selection flags. The
 * detail-selection methods and BackKeyPressed each report success as a bool. UpdateDisplaySlot
 * takes the key, index and items together in one call.
 */
using System.Collections.Generic;

using QiiNinja.Core.Store;
using QiiNinja.Core.Ranking;

namespace QiiNinja.Core.UI
{
    internal interface IUIDisplaySlot
    {
        MutableIndexSet HitMask { get; }

        string SearchKey { get; set; }

        SortedDisplayItemList DisplayItems { get; }

        SortedDisplayItemList InitialDisplayItems { get; }

        int SelectedItemIndex { get; }

        bool SelectedSlot { get;set; }

        ISearchable SelectedDisplayItem { get; }

        bool Visible { get; set; }

        bool IsTABPossible { get; }

        bool BackKeyPressed();

        void UpdateDisplaySlot(string SearchKey, int CurrentIndex, List<ISearchable> DisplayItems);

        bool SelectNextItemFromDetails();

        bool SelectPreviousItemFromDetails();

        bool SelectCurrentItemFromDetails();

        bool IsInSearchMode {get;}

        string DisplayText { get; }

        void EraseSearchKey();
    }
}
