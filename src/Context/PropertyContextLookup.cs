/*
 * Maps property keys to their contexts in sorted ordinal order that ignores case;
 * ConfigContext.TryGetProperty searches it by PropertyKey.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.CalcEngine.Context
{
    public class PropertyContextLookup : SortedDictionary<string, PropertyContext>
    {
        public PropertyContextLookup()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
