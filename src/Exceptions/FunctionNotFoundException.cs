/*
 * Raised when a formula names a function that cannot be found, keeping that name and the selection
 * path where it occurred.
 */
using System;

namespace Renlerio.CalcEngine.Exceptions
{
    public class FunctionNotFoundException : Exception
    {
        public FunctionNotFoundException()
        {
        }

        public FunctionNotFoundException(string message) : base(message)
        {
        }

        public FunctionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The resource format string receives the function name first and the selection path
        /// second; only this constructor sets both properties, so the other constructors leave them
        /// null.
        /// </summary>
        public FunctionNotFoundException(SelectionPath selectionPath, string functionName) : base(
            string.Format(
                CalcEngineAbstrationsStrings.FunctionNotFound,
                functionName,
                selectionPath))
        {
            SelectionPath = selectionPath;
            FunctionName = functionName;
        }

        public SelectionPath SelectionPath { get; }
        public string FunctionName { get; }
    }
}
