/*
 * Ties a formula to one property through a PropertyReference, shown in the debugger.
 */
using System.Diagnostics;

namespace Renlerio.CalcEngine.Context
{
    [DebuggerDisplay("{PropRef}")]
    public class PropertyBinding
    {
        public PropertyReference PropRef { get; set; }
    }
}
