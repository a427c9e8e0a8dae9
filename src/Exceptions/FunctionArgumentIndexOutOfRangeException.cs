/*
 * Raised when a function argument's index falls outside an accepted range, keeping the function
 * name, offending value and range.
 */
using System;

namespace Renlerio.CalcEngine.Exceptions
{
    public class FunctionArgumentIndexOutOfRangeException : Exception
    {
        public FunctionArgumentIndexOutOfRangeException()
        {
        }

        public FunctionArgumentIndexOutOfRangeException(string message) : base(message)
        {
        }

        public FunctionArgumentIndexOutOfRangeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The resource format string receives the value first, then the function name, then Item1
        /// and Item2 of the range; only this constructor sets the three properties, so the others
        /// leave them null or zero.
        /// </summary>
        public FunctionArgumentIndexOutOfRangeException(string functionName, int value, (int, int) acceptableRange) : base(string.Format(CalcEngineAbstrationsStrings.FunctionArgumentIndexOutOfRange, value, functionName, acceptableRange.Item1, acceptableRange.Item2))
        {
            FunctionName = functionName;
            Value = value;
            AcceptableRange = acceptableRange;
        }

        public string FunctionName { get; }
        public int Value { get; }
        public (int, int) AcceptableRange { get; }
    }
}
