using System.Collections.Generic;

namespace QiiNinja.Core.Ranking
{
    /// <summary>
    /// The positions in a name that a search matched, in ascending order.
    /// </summary>
    public class MutableIndexSet : SortedSet<int>
    {
    }
}
