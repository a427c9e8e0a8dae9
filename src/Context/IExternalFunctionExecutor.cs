/*
 * Defines how formulas reach functions and tokens supplied from outside the engine. Execute and
 * EvaluateToken return flags beside the result, so callers check FunctionNotFound,
 * ResultIsSpecialValue or InvalidToken before using the object. The other members answer questions
 * about a function name and argument index without running it.
 */
using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Formulas;

namespace Renlerio.CalcEngine.Context
{
    /// <summary>
    /// Values are powers of two so that flags can be combined.
    /// </summary>
    [Flags]
    public enum ExternalFunctionExecutionFlags
    {
        None = 0,
        FunctionNotFound = 1,
        ResultIsSpecialValue = 2,
    }

    [Flags]
    public enum ExternalTokenEvaluationFlags
    {
        None = 0,
        InvalidToken = 1,
    }

    public interface IExternalFunctionExecutor
    {
        IEnumerable<string> RegisteredFunctions { get; }

        bool IsRegistered(string functionName);

        bool IsAggregateFunction(string functionName);
        bool IsAggregateArgument(string functionName, int argumentIndex);

        Type GetArgumentType(string functionName, int argumentIndex);

        (ExternalFunctionExecutionFlags Flags, object ExecutionResult) Execute(ExternalFunctionContext context, string functionName, object[] functionArgs);
        (ExternalTokenEvaluationFlags Flags, object Result) EvaluateToken(ExternalFunctionContext context, string tokenText, FormulaNodeType nodeType);
    }
}
