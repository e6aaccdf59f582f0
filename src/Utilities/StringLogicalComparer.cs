namespace Allemex.Utilities
{
    /// <summary>
    /// Natural order: runs of digits compare by their value, so "file2" comes before "file10";
    /// other characters compare without regard to case. Null comes first.
    /// </summary>
    public static class StringLogicalComparer
    {
        public static int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            }

            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (IsDigit(x[i]) && IsDigit(y[j]))
                {
                    int startX = i;
                    int startY = j;
                    while (i < x.Length && IsDigit(x[i])) i++;
                    while (j < y.Length && IsDigit(y[j])) j++;

                    // Without leading zeros, a longer run is a larger number, and runs of equal
                    // length compare digit by digit.
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    int result = numberX.Length != numberY.Length ? numberX.Length - numberY.Length : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }

            return (x.Length - i) - (y.Length - j);
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }
    }
}
