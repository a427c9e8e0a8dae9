/*
 * Classifies formula tree nodes. EvaluateToken on IExternalFunctionExecutor receives one of these
 * values.
 */
namespace Renlerio.CalcEngine.Formulas
{
    public enum FormulaNodeType
    {
        Constant,
        Operation,
        Function,
        Property,
        Logic,
        ExternalFunction,
        ExternalLiteralToken,
        ExternalSpecialToken,

        LambdaParameter,

        EmptyArgument
    }
}
