/*
 * Holds elapsed ticks and a list of recalculation traces; the constructor starts that list empty
 * rather than null.
 */
using System.Collections.Generic;

namespace Renlerio.CalcEngine.Diagnostics
{
    public class CalculationDiagnostics
    {
        public CalculationDiagnostics()
        {
            CalculationStack = new List<RecalculationTrace>();
        }

        public List<RecalculationTrace> CalculationStack { get; set; }
        public long ElapsedTicks { get; set; }
    }
}
