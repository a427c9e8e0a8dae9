/*
 * Raised when evaluation meets a special value, carrying that value and the selection path where
 * it was found.
 */
using Renlerio.CalcEngine.SpecialValues;
using System;

namespace Renlerio.CalcEngine.Exceptions
{
    public class SpecialValueException : Exception
    {
        public SpecialValueException()
        {
        }

        public SpecialValueException(string message) : base(message)
        {
        }

        public SpecialValueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message shares the special-value resource format with the recalc-needed exception,
        /// receiving the special value first and the path second; the other constructors leave
        /// SpecialValue at its default.
        /// </summary>
        public SpecialValueException(SelectionPath selectionPath, SpecialValue specialValue) : base(
            string.Format(
                CalcEngineAbstrationsStrings.SpecialValueEncountered,
                specialValue,
                selectionPath))
        {
            SelectionPath = selectionPath;
            SpecialValue = specialValue;
        }

        public SelectionPath SelectionPath { get; }
        public SpecialValue SpecialValue { get; }
    }
}
