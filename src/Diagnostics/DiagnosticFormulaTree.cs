/*
 * Wraps the root of a diagnostic formula tree and renders it through the Print extension from the
 * trees library.
 */
using Renlerio.Core.Trees;

namespace Renlerio.CalcEngine.Diagnostics
{
    public class DiagnosticFormulaTree
    {
        public DiagnosticFormulaNode Root { get; set; }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool omitChangingValues)
        {
            // Each node's Children drive the walk, and omitChangingValues is passed down to every
            // node so elapsed ticks can be dropped.
            return
                Root.Print(
                    n => n.Children,
                    n => n.ToString(omitChangingValues));
        }
    }
}
