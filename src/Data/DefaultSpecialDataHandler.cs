/*
 * Implements ISpecialDataHandler by returning false with a null replacement function for any
 * selection path and any T.
 */
using System;

namespace Renlerio.CalcEngine.Data
{
    internal class DefaultSpecialDataHandler : ISpecialDataHandler
    {
        public bool PropertyHasSpecialNullHandler<T>(SelectionPath selectionPath, out Func<SelectionPath, T> replacementValueFunc)
        {
            replacementValueFunc = null;
            return false;
        }
    }
}
