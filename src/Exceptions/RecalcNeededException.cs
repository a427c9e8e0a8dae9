using Renlerio.CalcEngine.SpecialValues;
using System;

namespace Renlerio.CalcEngine.Exceptions
{
    /// <summary>
    /// An exception to throw in advance of recalculating a calculation,
    /// when the calculation encounters an object with a recalc needed
    /// special value.
    /// </summary>
    public class RecalcNeededException : Exception
    {
        public RecalcNeededException()
        {
        }

        public RecalcNeededException(string message) : base(message)
        {
        }

        public RecalcNeededException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This uses the same message format as SpecialValueException, with the special value fixed
        /// to NeedsRecalculation, so the two exceptions read alike but can be caught separately.
        /// </summary>
        public RecalcNeededException(SelectionPath selectionPath) : base(
            string.Format(
                CalcEngineAbstrationsStrings.SpecialValueEncountered,
                SpecialValue.NeedsRecalculation,
                selectionPath))
        {
            SelectionPath = selectionPath;
        }

        public SelectionPath SelectionPath { get; }
    }
}
