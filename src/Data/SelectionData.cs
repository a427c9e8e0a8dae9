using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.CalcEngine.Data
{
    /// <summary>
    /// Stores data for a specific selection and all dependent selections.
    /// Keys are selection paths (such as 4008;0025) and values remain untyped objects during calculation.
    /// </summary>
    public class SelectionData : SortedDictionary<string, object>
    {
        /// <summary>
        /// Keys compare ordinal case-insensitively, so paths differing only in letter case share
        /// one entry.
        /// </summary>
        public SelectionData()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        internal IEnumerable<string> GetDebugLines()
        {
            // Null values print as "(null)" without a type so the lambda never calls GetType on
            // null.
            return this.Select(keyValuePair => keyValuePair.Value != null
                ? $"\"{keyValuePair.Key}\" -> ({keyValuePair.Value.GetType()}) {keyValuePair.Value.ToString()}"
                : $"\"{keyValuePair.Key}\" -> (null)"
            );
        }
    }
}
