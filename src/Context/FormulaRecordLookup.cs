/*
 * Maps formula keys to records in sorted ordinal order that ignores case, so "Abc" and "ABC" are
 * one key.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.CalcEngine.Context
{
    public class FormulaRecordLookup : SortedDictionary<string, FormulaRecord>
    {
        public FormulaRecordLookup()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
