/*
 * Turns formula text into a FormulaTree; SetContext takes the ConfigContext separately from Parse.
 */
using Renlerio.CalcEngine.Context;

namespace Renlerio.CalcEngine.Formulas.Parsing
{
    public interface IFormulaParser
    {
        void SetContext(ConfigContext configContext);
        FormulaTree Parse(string formula);
    }
}
