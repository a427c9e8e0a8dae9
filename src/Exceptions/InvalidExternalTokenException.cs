/*
 * Raised for an external token whose text is not valid, keeping that text and the selection path
 * where it was met.
 */
using System;

namespace Renlerio.CalcEngine.Exceptions
{
    public class InvalidExternalTokenException : Exception
    {
        public InvalidExternalTokenException()
        {
        }

        public InvalidExternalTokenException(string message) : base(message)
        {
        }

        public InvalidExternalTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The resource format string receives the token text first and the selection path second;
        /// only this constructor sets both properties, so the other constructors leave them null.
        /// </summary>
        public InvalidExternalTokenException(SelectionPath selectionPath, string tokenText) : base(
            string.Format(
                CalcEngineAbstrationsStrings.InvalidExternalToken,
                tokenText,
                selectionPath))
        {
            SelectionPath = selectionPath;
            TokenText = tokenText;
        }

        public SelectionPath SelectionPath { get; }
        public string TokenText { get; }
    }
}
