/*
 * Orders selection paths by category key, then selection key, then property key, with null paths
 * sorted first; equality is simply a comparison result of zero.
 */
using System.Collections.Generic;

namespace Renlerio.CalcEngine
{
    public class SelectionPathComparer : IComparer<SelectionPath>, IEqualityComparer<SelectionPath>
    {
        public int Compare(SelectionPath x, SelectionPath y)
        {
            var xIsNull = x == null;
            var yIsNull = y == null;
            // Puts nulls first: with a null x and a non-null y, false.CompareTo(true) gives -1;
            // two nulls compare as 0.
            var compare = yIsNull.CompareTo(xIsNull);

            if (xIsNull || yIsNull)
            {
                return compare;
            }

            if (compare == 0)
            {
                // Ordinal comparison, so case matters here: "Color" and "color" are not equal.
                compare = string.Compare(x.CategoryKey, y.CategoryKey, System.StringComparison.Ordinal);
            }
            if (compare == 0)
            {
                compare = x.SelectionKey.CompareTo(y.SelectionKey);
            }
            if (compare == 0)
            {
                compare = string.Compare(x.PropertyKey, y.PropertyKey, System.StringComparison.Ordinal);
            }

            return compare;
        }

        public bool Equals(SelectionPath x, SelectionPath y)
        {
            return Compare(x, y) == 0;
        }

        public int GetHashCode(SelectionPath obj)
        {
            // Hashes the formatted path text, which is case-sensitive just like the comparison
            // above.
            return obj.ToString().GetHashCode();
        }
    }
}
