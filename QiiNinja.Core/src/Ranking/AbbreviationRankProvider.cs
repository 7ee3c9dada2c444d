using System;

namespace QiiNinja.Core.Ranking
{
    /// <summary>
    /// The typed letters must appear in the candidate in that order, case ignored, or the rank is 0.
    /// A candidate that starts with them ranks above one where they start a word inside it, which
    /// ranks above one where they are scattered; within each group a shorter candidate ranks higher.
    /// </summary>
    public class AbbreviationRankProvider : IRankProvider
    {
        public double CalculateRank(string candidate, string expression)
        {
            return CalculateRank(candidate, expression, new MutableIndexSet());
        }

        public double CalculateRank(string candidate, string expression, MutableIndexSet hitMask)
        {
            string name = candidate.ToLowerInvariant();
            string typed = expression.ToLowerInvariant();
            hitMask.Clear();
            int start = name.IndexOf(typed, StringComparison.Ordinal);
            while (start > 0 && !IsWordStart(candidate, start))
            {
                start = name.IndexOf(typed, start + 1, StringComparison.Ordinal);
            }
            double group = start == 0 ? 3 : 2;
            if (start < 0)
            {
                group = 1;
                int position = -1;
                foreach (char letter in typed)
                {
                    position = name.IndexOf(letter, position + 1);
                    if (position < 0)
                    {
                        hitMask.Clear();
                        return 0;
                    }
                    hitMask.Add(position);
                }
            }
            for (int i = 0; start >= 0 && i < typed.Length; i++)
            {
                hitMask.Add(start + i);
            }
            return group + (double)typed.Length / name.Length;
        }

        private static bool IsWordStart(string candidate, int index)
        {
            return !char.IsLetterOrDigit(candidate[index - 1]) || (char.IsUpper(candidate[index]) && char.IsLower(candidate[index - 1]));
        }
    }
}
