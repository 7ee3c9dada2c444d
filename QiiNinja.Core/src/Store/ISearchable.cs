/*
 * Declares the rank and hit mask that a searchable object carries; both are writable.
 */
namespace QiiNinja.Core.Store
{
    public interface ISearchable : QiiNinja.Base.IObject
    {
        double Rank { get; set; }

        Ranking.MutableIndexSet HitMask { get; set; }
    }
}
