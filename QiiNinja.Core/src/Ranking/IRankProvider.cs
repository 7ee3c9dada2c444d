/*
 * Declares scoring of a candidate string against an expression, with an overload that also takes a
 * hit mask.
 */
namespace QiiNinja.Core.Ranking
{
    public interface IRankProvider
    {
        double CalculateRank(string candidate, string expression);
        double CalculateRank(string candidate, string expression, MutableIndexSet hitMask);

    }
}
