namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Compares names the way the Windows Explorer sorts them: regardless of case, and runs of digits
    /// by their number, so "file2" comes before "file10".
    /// </summary>
    public class LantavoWindowsSortComparer : IComparer<string>
    {
        #region Methods

        /// <inheritdoc />
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
            {
                return x == null ? (y == null ? 0 : -1) : 1;
            }

            var compareInfo = CultureInfo.CurrentCulture.CompareInfo;
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                var runX = ReadRun(x, ref i);
                var runY = ReadRun(y, ref j);
                int result;
                if (char.IsDigit(runX[0]) && char.IsDigit(runY[0]))
                {
                    var numberX = runX.TrimStart('0');
                    var numberY = runY.TrimStart('0');
                    result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                }
                else
                {
                    result = compareInfo.Compare(runX, runY, CompareOptions.IgnoreCase);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // The shorter name comes first when one is the start of the other; names equal but for
            // leading zeros or case fall back to a plain comparison.
            var remaining = (x.Length - i).CompareTo(y.Length - j);
            return remaining != 0 ? remaining : string.Compare(x, y, StringComparison.Ordinal);
        }

        /// <summary>Reads a run of digits or a run of other characters.</summary>
        private static string ReadRun(string text, ref int index)
        {
            var start = index;
            var isDigit = char.IsDigit(text[index]);
            while (index < text.Length && char.IsDigit(text[index]) == isDigit)
            {
                index++;
            }

            return text.Substring(start, index - start);
        }

        #endregion // Methods
    }
}
