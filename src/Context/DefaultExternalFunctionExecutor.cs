/*
 * Implements IExternalFunctionExecutor with every member throwing NotSupportedException. It is the
 * executor that JSON reading puts into ConfigContext.ExternalFunctions. Any formula path that
 * consults external functions fails until another executor is assigned to that property.
 */
using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Formulas;

namespace Renlerio.CalcEngine.Context
{
    internal class DefaultExternalFunctionExecutor : IExternalFunctionExecutor
    {
        /// <summary>
        /// Even reading this property throws, so callers cannot treat this executor as an empty set
        /// of registered names.
        /// </summary>
        public IEnumerable<string> RegisteredFunctions => throw new NotSupportedException();
        public bool IsRegistered(string functionName) => throw new NotSupportedException();
        public Type GetArgumentType(string functionName, int argumentIndex) => throw new NotSupportedException();
        public (ExternalFunctionExecutionFlags, object) Execute(ExternalFunctionContext context, string functionName, object[] functionArgs) => throw new NotSupportedException();
        public (ExternalTokenEvaluationFlags, object) EvaluateToken(ExternalFunctionContext context, string tokenText, FormulaNodeType nodeType) => throw new NotSupportedException();
        public bool IsAggregateFunction(string functionName) => throw new NotSupportedException();
        public bool IsAggregateArgument(string functionName, int argumentIndex) => throw new NotSupportedException();
    }
}
