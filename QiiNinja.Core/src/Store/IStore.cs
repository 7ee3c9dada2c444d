/*
 * Declares a named, categorized collection of store items keyed by string. The store can be
 * switched on or off, items can be added and removed, and it fills a sorted display list with its
 * results for a search term.
 */
using System.Collections.Generic;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.Store
{
    public interface IStore
    {
        void GetResults(string searchTerm, SortedDisplayItemList resultList);

        string StoreCategory { get; }
        string StoreName { get; }

        bool StoreEnabled { get; set; }
        int Count { get; }
        IStoreItem this[string index] { get; set; }

        Dictionary<string, IStoreItem>.KeyCollection Keys {get;}

        void RemoveItem(IStoreItem item);

        int AddStoreItem(IStoreItem item);
    }
}
