/*
 * Reports whether a selection path has a function that replaces null values of type T.
 */
using System;

namespace Renlerio.CalcEngine.Data
{
    public interface ISpecialDataHandler
    {
        bool PropertyHasSpecialNullHandler<T>(SelectionPath selectionPath, out Func<SelectionPath, T> replacementValueFunc);
    }
}
