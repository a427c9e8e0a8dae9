/*
 * Groups one recalculation's configuration changes with its recorded formula traces and elapsed
 * ticks.
 */
using Renlerio.CalcEngine.Data;
using System.Collections.Generic;

namespace Renlerio.CalcEngine.Diagnostics
{
    public class RecalculationTrace
    {
        public ConfigData Changes { get; set; }
        public List<FormulaTrace> FormulaStack { get; set; }
        public long ElapsedTicks { get; set; }
    }
}
