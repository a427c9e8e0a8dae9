/*
 * Receives tracing calls during a calculation and exposes what it gathers through Diagnostics. It
 * has Begin and End calls, records initial changes and recalculations as ConfigData, and takes
 * each formula through TraceFormula, which returns an object.
 */
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Formulas;
using Newtonsoft.Json;

namespace Renlerio.CalcEngine.Diagnostics
{
    public interface ICalculationInstrumenter
    {
        CalculationDiagnostics Diagnostics { get; }

        /************************************************************************
         * GENERAL
         ************************************************************************/

        object TraceFormula(ConfigData data, SelectionPath selectionPath, FormulaInfo formula);
        void TraceRecalculation(ConfigData changes);

        void Begin();
        void End();

        void TraceInitialChanges(ConfigData changes);
    }
}
