/*
 * Trace takes data, a token, its tree level and a block producing a T, and returns a T;
 * DiagnosticTree exposes the collected tree.
 */
using System;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Formulas;

namespace Renlerio.CalcEngine.Diagnostics
{
    public interface IFormulaInstrumenter
    {
        DiagnosticFormulaTree DiagnosticTree { get; }

        T Trace<T>(ConfigData data, string token, int treeLevel, Func<T> block);
    }
}
