/*
 * Receives a formula id and its parsed tree, which it may change, and returns a bool.
 */
namespace Renlerio.CalcEngine.Formulas.Parsing
{
    public interface IFormulaParseModifier
    {
        bool ModifyFormulaTree(string formulaId, FormulaTree tree);
    }
}
