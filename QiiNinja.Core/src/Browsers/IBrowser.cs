/*
 * Declares a tree of browseable items: each item lists its children and reaches its parent, and a
 * browser exposes the root.
 */
using System.Collections.Generic;

namespace QiiNinja.Core.Browsers
{
    public interface IBrowseableItem
    {
        bool HasChildren { get; }
        List<IBrowseableItem> Children();
        IBrowseableItem Parent { get; }
    }

    internal interface IBrowser
    {
        IBrowseableItem Root { get; }
    }
}
