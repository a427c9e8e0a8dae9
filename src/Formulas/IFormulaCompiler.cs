/*
 * Compiles formula text against a ConfigContext into a FormulaInfo. The key, rule flag ids, parse
 * modifier and debug mode are optional and default to null or false.
 */
using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Formulas.Parsing;

namespace Renlerio.CalcEngine.Formulas
{
    public interface IFormulaCompiler
    {
        FormulaInfo Compile(string formula, 
            ConfigContext context, 
            string formulaKey = null, 
            (string valid, string invalid)? ruleFlagIds = null,
            IFormulaParseModifier formulaParseModifier = null,
            bool isDebug = false);
    }
}
