/*
 * Passes the current selection path to external function calls and token evaluation; only this
 * assembly can create one.
 */
namespace Renlerio.CalcEngine.Context
{
    public class ExternalFunctionContext
    {
        internal ExternalFunctionContext(SelectionPath selectionPath)
        {
            SelectionPath = selectionPath; 
        }

        public SelectionPath SelectionPath { get; }
    }
}
