using System.Collections.Generic;
using QiiNinja.Core.Ranking;

namespace QiiNinja.Core.Store
{
    /// <summary>
    /// Search results, best rank first; items of equal rank keep the order they were added in.
    /// </summary>
    public class SortedDisplayItemList
    {
        private List<ISearchable> m_Items = new List<ISearchable>();

        public List<ISearchable> Items
        {
            get { return m_Items; }
        }

        public void Add(ISearchable item)
        {
            int index = m_Items.FindIndex(other => other.Rank < item.Rank);
            m_Items.Insert(index < 0 ? m_Items.Count : index, item);
        }

        /// <summary>
        /// Ranks the item's name against the search term and adds it only when it matches.
        /// </summary>
        public void AddRanked(ISearchable item, string searchTerm, IRankProvider rankProvider)
        {
            MutableIndexSet hitMask = new MutableIndexSet();
            item.Rank = rankProvider.CalculateRank(item.Name, searchTerm, hitMask);
            item.HitMask = hitMask;
            if (item.Rank > 0)
            {
                Add(item);
            }
        }
    }
}
