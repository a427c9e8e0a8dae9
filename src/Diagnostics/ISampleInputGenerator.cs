/*
 * Produces sample material for a formula tree: inputs, config data, a context, a selection path
 * and single values by type. GenerateInputs and GenerateSelectionPath let the context or data be
 * left out as null.
 */
using System;
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Formulas;

namespace Renlerio.CalcEngine.Diagnostics
{
    public interface ISampleInputGenerator
    {
        CalculationInputs GenerateInputs(FormulaTree formulaTree, ConfigContext context = null);
        ConfigData GenerateConfigData(FormulaTree formulaTree, ConfigContext context);
        object GenerateValue(Type type);
        ConfigContext GenerateConfigContext(FormulaTree formulaTree);

        SelectionPath GenerateSelectionPath(FormulaTree formulaTree, ConfigData data = null);
    }
}
