/*
 * Adapts StringLogicalComparer.Compare to IComparer<string>, so sorts and sorted collections can
 * order strings with it.
 */
using System.Collections.Generic;

namespace Allemex.Utilities
{
    public class NumericComparer : IComparer<string>
    {
        public NumericComparer()
        {
        }

        public int Compare(string x, string y)
        {
            return Allemex.Utilities.StringLogicalComparer.Compare(x, y);
        }
    }
}
