/*
 * Records one formula evaluation: its key, selection path, result, elapsed ticks and decorated
 * diagnostic tree.
 */
namespace Renlerio.CalcEngine.Diagnostics
{
    public class FormulaTrace
    {
        public string FormulaKey { get; set; }
        public SelectionPath SelectionPath { get; set; }
        public object Result { get; set; }
        public long ElapsedTicks { get; set; }
        public DiagnosticFormulaTree DiagnosticTree { get; set; }
    }
}
